/*
 * Scrolls a UI Image's main texture by shifting its offset along direction every frame. It uses
 * its own copy of the material, so other Images sharing that material stay still.
 */
using UnityEngine;

public class BackgroundMover : MonoBehaviour {

	public Material material;
	public Vector2 direction = -Vector2.one;

	Vector2 offset = Vector2.zero;

	void Start () {
		UnityEngine.UI.Image sr = GetComponent<UnityEngine.UI.Image>();

		material = new Material(sr.material);
		sr.material = material;

		offset = material.GetTextureOffset("_MainTex");
	}
	
	void LateUpdate () {
		// Scaling by deltaTime makes direction a rate in texture units per second.
		offset.x += direction.x * Time.deltaTime;
		offset.y += direction.y * Time.deltaTime;

		material.SetTextureOffset("_MainTex", offset);
	}
}
