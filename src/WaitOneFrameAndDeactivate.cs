/*
 * On its first Update, marks the object's UIItem visible and hides it instantly, or deactivates
 * the whole object if it has none, then destroys itself so this runs only once.
 */
using UnityEngine;
using Fenlano;

public class WaitOneFrameAndDeactivate : MonoBehaviour {
	void Update () {
		UIItem item	= GetComponent<UIItem>();
		if(item != null){
			item.isVisible	= true;
			item.Hide(instant: true);
		} else {
			gameObject.SetActive(false);
		}
		
		Destroy(this);
	}
}
