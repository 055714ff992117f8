/*
 * Marks a collectable slot in a level with a group. LoadCollectable creates the collectable of the
 * given type through ResourceHandler and parents it here, and DestroyCollectable removes it.
 * Level.SetupCollectables calls LoadCollectable for each active group.
 */
using UnityEngine;

namespace Fenlano
{
	public class CollectableContainer : MonoBehaviour
	{
        public CollectableGroups collectableGroup;
        public Collectable collectable;

        public void DestroyCollectable(bool immediate)
        {
            if(collectable == null)
            {
                Debug.Log("CollectableContainer->DestroyCollectable: no collectable found");
                return;
            }

            if(immediate)
            {
                // DestroyImmediate removes the object at once, whereas Destroy defers it to the
                // end of the frame.
                DestroyImmediate(collectable.gameObject);
            }
            else
            {
                Destroy(collectable.gameObject);
            }
        }

        public void LoadCollectable(CollectableTypes collectableType)
        {
            collectable = ResourceHandler.LoadCollectable(collectableType);
            collectable.transform.SetParent(transform);

            // Resets the local transform so the collectable sits exactly on the container's pose
            // at unit scale.
            collectable.transform.localPosition = Vector3.zero;
            collectable.transform.localRotation = Quaternion.identity;
            collectable.transform.localScale    = Vector3.one;
        }
	}
}
