/*
 * Mirrors BackendTest.inventory in a text field. The field is loaded when the window opens and
 * copied back every frame without validation, so an empty field sends an empty inventory.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

public class InventoryDetailsBehaviour : MonoBehaviour
{
	public InputField inputInventory;

	private void OnEnable()
	{
		if (BackendTest.isPresent)
		{
			inputInventory.text = BackendTest.Instance.inventory;
		}
	}

	private void Update()
	{
		if (BackendTest.isPresent)
		{
			BackendTest.Instance.inventory = inputInventory.text;
		}
	}
}
