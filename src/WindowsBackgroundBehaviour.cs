/*
 * Shows the background image only while at least one listed window is active in the hierarchy. The
 * check runs every frame and stops at the first active window.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

public class WindowsBackgroundBehaviour : MonoBehaviour
{
	public GameObject[] windows;
	private Image image;

	private void Start()
	{
		// Cached once, because Update toggles it every frame.
		image = GetComponent<Image>();
	}

	private void Update()
	{
		bool show = false;
		for (int i = 0; i < windows.Length; ++i)
		{
			if (windows[i].activeInHierarchy)
			{
				show = true;
				break;
			}
		}

		image.enabled = show;
	}
}
