using UnityEngine;

public class HudParent : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Resets only world position once; rotation and scale are left alone.
		transform.position = Vector3.zero;
	}
}
