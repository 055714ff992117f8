/*
 * Resets the local position, rotation and scale to identity on Awake, then removes only this
 * component, so the GameObject stays.
 */
using UnityEngine;

public class ResetTransformOnAwake : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		Destroy (this);
	}
	
}
