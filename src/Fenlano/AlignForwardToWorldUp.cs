using UnityEngine;
namespace Fenlano
{
	[ExecuteInEditMode]
	public class AlignForwardToWorldUp : MonoBehaviour 
	{
		// Update is called once per frame
		void Update ()
		{
			Align ();

			#if UNITY_EDITOR
			if (Application.isPlaying) {
				Destroy (this);
			}
			#else
			Destroy(this);
			#endif
		}

		void Align() {
			Vector3 forward = transform.parent.up;
			forward.y = 0;
			Quaternion rotation = Quaternion.LookRotation (Vector3.up, forward);
			transform.rotation = rotation;
		}
	}
}
