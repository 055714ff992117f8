/*
 * Toggles a set of scene objects on and off when a press both starts and ends in a strip at the
 * top centre of the screen. It reads the mouse in the editor and a single touch elsewhere,
 * remembers whether the press began in the zone, and flips the shared active flag on a release
 * there; UpdateObjects then applies the flag to every listed object.
 */
using UnityEngine;

public class CornerClickDisabler : MonoBehaviour
{

	public GameObject[] affectedGameObjects;
	private bool clickStartedInTheZone;

	private bool active = true;
	// Use this for initialization
	void Start()
	{
		UpdateObjects();
	}

	// Update is called once per frame
	void Update()
	{
		bool clickStarted = false;
		bool clickFinished = false;
		Vector3 tapPosition = Vector3.zero;

		if(Application.isEditor)
		{
			clickStarted = Input.GetMouseButtonDown(0);
			clickFinished = Input.GetMouseButtonUp(0);
			tapPosition = Input.mousePosition;
		}
		else if(Input.touchCount == 1)
		{
			clickStarted = Input.GetTouch(0).phase == TouchPhase.Began;
			clickFinished = Input.GetTouch(0).phase == TouchPhase.Ended;
			tapPosition = Input.GetTouch(0).position;
		}

		if(clickStarted)
		{
			clickStartedInTheZone = IsTapPositionInTheZone(tapPosition);
		}

		if(clickFinished && clickStartedInTheZone && IsTapPositionInTheZone(tapPosition))
		{
			active = !active;
			UpdateObjects();
		}
	}

	private bool IsTapPositionInTheZone(Vector3 tapPosition)
	{
		// The zone is x strictly between 40% and 60% of the width and y above 90% of the height,
		// with y measured up from the bottom; on a 1000x2000 screen a tap at (500, 1850) qualifies
		// but one at (500, 1800) does not.
		return tapPosition.x > Screen.width * 0.4f && tapPosition.x < Screen.width * 0.6f && tapPosition.y > Screen.height * 0.9f;
	}

	private void UpdateObjects()
	{
		for(int i = 0; i < affectedGameObjects.Length; i++)
		{
			affectedGameObjects[i].SetActive(active);
		}
	}
}
