using UnityEngine;


/// <summary>
/// Placeholder component with empty Start and Update, so it has no effect.
/// </summary>
public class DeleteMe : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
