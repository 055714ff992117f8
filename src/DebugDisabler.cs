/*
 * A mouse release in the bottom-left corner, sized as a fraction of the screen by buttonRatio,
 * flips isEnabled. Touches are simulated as the mouse. The new value sets every listed item active
 * or inactive and sets shadows on the first directional light on the Default layer. Start applies
 * the inspector value once.
 */
using UnityEngine;

public class DebugDisabler : MonoBehaviour
{
	public GameObject[] itemsToDisable;
	public bool isEnabled = true;
	public Vector2 buttonRatio = new Vector2(0.2f, 0.2f);
	private bool shadowsEnabled;

	// Use this for initialization
	void Start()
	{
		EnableOrDisableItems(isEnabled);
	}
	
	// Update is called once per frame
	void Update()
	{
		Input.simulateMouseWithTouches = true;
		if(Input.GetMouseButtonUp(0))
		{
			if(Input.mousePosition.x < Screen.width * buttonRatio.x)
			{
				if(Input.mousePosition.y < Screen.height * buttonRatio.y)
				{
					isEnabled = !isEnabled;
					EnableOrDisableItems(isEnabled);
				}
			}
		}
	}

	private void EnableOrDisableItems(bool enable)
	{
		for(int i = 0; i < itemsToDisable.Length; i++)
		{
			itemsToDisable[i].SetActive(isEnabled);
		}
		if(enable)
		{
			shadowsEnabled = !shadowsEnabled;
		}

		Light dirLight = Light.GetLights(LightType.Directional, LayerMask.NameToLayer("Default"))[0];
		if(dirLight != null)
		{
			dirLight.shadows = shadowsEnabled ? LightShadows.Hard : LightShadows.None;
		}

	}
}
