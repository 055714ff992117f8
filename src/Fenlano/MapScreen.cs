using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

namespace Fenlano
{
	/// <summary>
	/// Map screen view: works out camera limits and environment positions once, keeps the camera
	/// position in UserPrefs and plays unlock animations.
	/// </summary>
	public class MapScreen : MonoBehaviour {

		// The camera used for displaying the worlds map.
		public ScrollCamera mapCamera;

		// The canvas used for showing the map.
		public Canvas canvasMap;

		// Component for handleling the representation of levels and their links.
		public Map map;

		// The world summary holograms.
		[Space(10)]
		public Image[] environmentHolograms;

		// The object defining the map limits.
		public RectTransform cameraLimit;

		// The objects defining the environment camera centers.
		public RectTransform[] environmentCameraCenters;

		// The world camera positions.
		[Space (10)]
		private float[] environmentCameraPositions;

		// Cache the environment camera star centers.
		private Rect[] environmentCameraCentersRect;

		// Key for stowing the camera position to the UserPrefs.
		private const string cameraMapPositionPPKey = "mapPosition";

		// Tells if the screen has been initialized.
		private bool initialized;


		#region INITIALIZATION

		// Builds the screen after all the assets have been loaded.
		private void Init ()
		{

			// The corners of the object.
			Vector3[] corners = new Vector3[4];

			// Set camera limits.
			cameraLimit.GetWorldCorners (corners);
			// The limits are shrunk by half the view width on each side so the view edges, not the
			// camera center, stay inside the limit rect.
			float width = mapCamera.GetViewWidthOnTargetPlane ();
			mapCamera.SetLimits (corners [0].x + width / 2f, corners [2].x - width / 2f);

			// Destroy the objects.
			Destroy (cameraLimit.gameObject);

			// Set the world camera positions.
			environmentCameraPositions = new float[environmentCameraCenters.Length];
			for (int i = 0; i < environmentCameraCenters.Length; i++) {
				environmentCameraCenters [i].GetWorldCorners (corners);
				// The camera stop for an environment is the horizontal center of its marker rect,
				// from the bottom-left and top-right corners.
				environmentCameraPositions [i] = (corners [0].x + corners [2].x) / 2f;

				// Destroy the objects.
				Destroy (environmentCameraCenters [i].gameObject);
			}

			// Flag initialization.
			initialized = true;
		}

		#endregion

		#region CAMERA CONTROL

		// Positions the camera in a specific world number. The first world has index 1.
		public void GoToEnvironment (int environment, bool instant = false)
		{
			// Environments start at 1, so environment 1 uses index 0.
			mapCamera.GoTo (environmentCameraPositions [environment - 1], instant);
		}

		#endregion

		#region SHOW / HIDE METHODS

		// Shows the map screen.
		public void Show ()
		{

			// Show the game object.
			gameObject.SetActive (true);

	        // Show the camera.
	        mapCamera.gameObject.SetActive(true);

			// Enable canvas for rendering.
			canvasMap.gameObject.SetActive (true);

			// Check if initialized.
			if (!initialized) {
				// Init runs on first Show, after the camera and canvas are active, and destroys
				// the marker objects, so it must run only once.
				Init ();
			}

			// Move the camera instantly to the saved position.
			mapCamera.GoTo (GetSavedCameraPosition ().x, instant: true);
		}

		// Hides this screen.
		public void Hide ()
		{

			// Save the current map position.
			SaveCameraPosition ();

			// Hide the game object.
			gameObject.SetActive (false);

	        // Hide the camera.
	        mapCamera.gameObject.SetActive(false);

			// Dissable canvas for radendering.
			canvasMap.gameObject.SetActive (false);
		}

		/// <summary>
		/// Sets if the user input is allowed on the map.
		/// </summary>
		public void SetInteractable (bool interactable)
		{
			mapCamera.SetInteractable (interactable);
		}

		// Returns the saved position from UserPrefs.
		private Vector3 GetSavedCameraPosition ()
		{
			// With no saved position the default x of -1000 is sent to GoTo, which presumably
			// clamps it to the left limit.
			return UserPrefs.GetVector3 (cameraMapPositionPPKey, Vector3.right * -1000);
		}

		// Saves the camera position to UserPrefs.
		public void SaveCameraPosition ()
		{
			if (mapCamera != null) {
				UserPrefs.SetVector3 (cameraMapPositionPPKey, mapCamera.GetPosition ());
			}
		}

		#endregion

	    #region ANIMATIONS

	    // Plays the unlock animation for environment. Calls the OnComplete callback at the end of the animation.
	    public void ShowUnlockEnvironment(int environment, List<int> levels, System.Action OnComplete = null)
	    {
			// Level unlocks start at 0.9 s and are 0.1 s apart; the final delay is also used as
			// the wait before OnComplete.
			float delay = 0.9f;
			for (int i = 0; i < levels.Count; i++) {
				map.ShowUnlockLevel (levels [i], delay);
				delay += 0.1f;
			}

			Sequence unlockSequence = DOTween.Sequence ();
			unlockSequence.SetAutoKill (true);
			unlockSequence.AppendInterval (0.6f);
			// The camera starts moving at 0.6 s, before the first level unlock at 0.9 s.
			unlockSequence.AppendCallback (() => {
				GoToEnvironment (environment);
			});
			// Total wait is 0.6 s plus the final delay; with 5 levels, 0.6 + 1.4 = 2.0 s before
			// OnComplete.
			unlockSequence.AppendInterval (delay);
			if (OnComplete != null) {
				unlockSequence.AppendCallback (() => {
					OnComplete ();
				});
			}
			unlockSequence.Play ();
	    }

	    // Shows the unlock animation on the level card. The completion callback is delayed by a short amount of time.
	    public void ShowUnlockLevel(int levelID, System.Action OnComplete = null)
	    {
			float delay = 0.6f;

			// Show unlock animation.
			map.ShowUnlockLevel (levelID, delay);

			Sequence unlockSequence = DOTween.Sequence ();
			unlockSequence.SetAutoKill (true);
			unlockSequence.AppendInterval (delay);
			// OnComplete fires 0.8 s after the unlock animation starts at 0.6 s, 1.4 s in all.
			unlockSequence.AppendInterval (0.8f);
			if (OnComplete != null) {
				unlockSequence.AppendCallback (() => {
					OnComplete ();
				});
			}
			unlockSequence.Play ();
	    }

		#endregion
	}
}
