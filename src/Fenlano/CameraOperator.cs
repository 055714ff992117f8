/*
 * Singleton that places the camera rig each frame from whichever ICameraPoseProvider is active,
 * and can add a short positional shake to the child camera. Init must run before the rest of the
 * class is used: it fetches and initialises the pose providers on the same GameObject and selects
 * the game provider. ChangeMode swaps providers by disabling the old component and enabling the
 * new one. LateUpdate copies the active pose to this transform only after SetActive(true). The
 * shake offsets theCamera's local position, so it rides on top of the pose without disturbing it.
 */
using CaltaLia;
using System.Collections;
using UnityEngine;
namespace Fenlano
{
	[RequireComponent(typeof(GameCameraPoseProvider))]
	public class CameraOperator : Singleton<CameraOperator>
	{
		public enum Mode { game, gamefinish, freelook, mouseorbit }
		public Camera theCamera;

		private ICameraPoseProvider poseProvider;
		private GameCameraPoseProvider gameCameraPoseProvider;
		private GameFinishCameraPoseProvider gameFinishCameraPoseProvider;
		private FreeLookPoseProvider freeLookPoseProvider;
		private FenlanoMouseOrbitPoseProvider fenlanoMouseOrbitPoseProvider;
		private bool isActive;
		private Mode currentMode;

		private void OnDisable()
		{
			// Stopping a running shake here puts the camera back at zero local offset, so a
			// re-enabled rig never starts from a displaced camera.
			StopShake();
		}

		/// <summary>
		/// LateUpdate runs after all Update calls, so the pose reflects the target's final position
		/// for this frame.
		/// </summary>
		void LateUpdate()
		{
			if (isActive) {
				OrientedPoint pose = poseProvider.GetPose();
				transform.position = pose.position;
				transform.rotation = pose.rotation;
			}
		}

		public void Init()
		{
			InitPoseProviders();
			poseProvider = gameCameraPoseProvider;
			currentMode = Mode.game;
		}

		private void InitPoseProviders()
		{
			gameCameraPoseProvider = GetComponent<GameCameraPoseProvider>();
			gameCameraPoseProvider.Init();
			gameFinishCameraPoseProvider = GetComponent<GameFinishCameraPoseProvider>();
			gameFinishCameraPoseProvider.Init();
			freeLookPoseProvider = GetComponent<FreeLookPoseProvider>();
			fenlanoMouseOrbitPoseProvider = GetComponent<FenlanoMouseOrbitPoseProvider>();
		}

		/// <summary>
		/// Resets the active provider. In game mode it also turns the camera to face along the
		/// given orientation's horizontal direction, 2 units farther out than the default distance.
		/// </summary>
		public void Reset(OrientedPoint positionAndOrientation)
		{
			poseProvider.Reset();

			if (currentMode == Mode.game) {
				GameCameraPoseProvider provider = poseProvider as GameCameraPoseProvider;

				if (provider != null) {
					GameCameraProps props = new GameCameraProps ();
					Vector3 directionXZ = positionAndOrientation.forward;
					directionXZ.y = 0;
					// Vector3.Angle only returns 0 to 180, so a direction with negative x is
					// mirrored to 360 minus the angle. Forward (-1,0,0) gives 90 and then 270,
					// which Quaternion.Euler's yaw maps back to -x.
					props.angleHorizontal = Vector3.Angle (Vector3.forward, directionXZ);

					if (directionXZ.x < 0)
						props.angleHorizontal = 360 - props.angleHorizontal;

					props.angleVertical = GameConfig.CAMERA_ANGLE_VERTICAL;
					props.distance = GameConfig.CAMERA_DISTANCE + 2;
					props.verticalOffset = GameConfig.CAMERA_VERTICAL_OFFSET;

					// Only the current props are replaced, so the camera starts from this heading
					// and then eases toward the destination computed from the target on the next
					// pose.
					provider.SetCurrentProps (props);
				}
			}
		}

		/// <summary>
		/// Compares exact runtime types, so subclasses of these providers would not count. True
		/// means a free camera mode is active.
		/// </summary>
		public bool RestrictPlayerControl()
		{
			System.Type providerType = poseProvider.GetType ();
			if (providerType == typeof(FreeLookPoseProvider) || providerType == typeof(FenlanoMouseOrbitPoseProvider))
				return true;

			return false;
		}

		public void ChangeMode(Mode mode)
		{
			((MonoBehaviour)poseProvider).enabled = false;

			switch (mode)
			{
			case Mode.game:
				poseProvider = gameCameraPoseProvider;
				break;
			case Mode.gamefinish:
				// Copies the game provider's state first, so the finish camera continues from
				// where the game camera was instead of jumping.
				gameFinishCameraPoseProvider.SyncWithGamePoseProvider();
				poseProvider = gameFinishCameraPoseProvider;
				break;
			case Mode.freelook:
				poseProvider = freeLookPoseProvider;
				break;
			case Mode.mouseorbit:
				poseProvider = fenlanoMouseOrbitPoseProvider;
				break;
			}

			((MonoBehaviour)poseProvider).enabled = true;
			currentMode = mode;
		}

		/// <summary>
		/// Cycles game, free look, mouse orbit and back to game. Types are matched exactly, so
		/// while the finish camera is active this call does nothing.
		/// </summary>
		public void ChangeMode()
		{
			System.Type type = poseProvider.GetType ();
			if (type == typeof(GameCameraPoseProvider)) {
				((MonoBehaviour)poseProvider).enabled = false;
				poseProvider = GetComponent<FreeLookPoseProvider> ();
				((MonoBehaviour)poseProvider).enabled = true;
				currentMode = Mode.freelook;
			} else if (type == typeof(FreeLookPoseProvider)) {
				((MonoBehaviour)poseProvider).enabled = false;
				poseProvider = GetComponent<FenlanoMouseOrbitPoseProvider> ();
				((MonoBehaviour)poseProvider).enabled = true;
				currentMode = Mode.mouseorbit;
			} else if (type == typeof(FenlanoMouseOrbitPoseProvider)) {
				((MonoBehaviour)poseProvider).enabled = false;
				poseProvider = GetComponent<GameCameraPoseProvider> ();
				((MonoBehaviour)poseProvider).enabled = true;
				currentMode = Mode.game;
			}
		}

		public void SetActive(bool active) {
			isActive = active;
		}

		public GameCameraPoseProvider GetGameCameraPoseProvider() {
			return gameCameraPoseProvider;
		}

		// *********** SHAKE ****************

		private Coroutine shakeCoroutine;
		private bool shaking = false;

		private void StopShake()
		{
			if (shakeCoroutine != null) {
				StopCoroutine (shakeCoroutine);
				shakeCoroutine = null;
			}

			theCamera.transform.localPosition = Vector3.zero;
			shaking = false;
		}

		/// <summary>
		/// A call during a running shake is ignored rather than restarting or stacking. The
		/// defaults are 0.15 seconds and 0.15 units.
		/// </summary>
		public void Shake(float shakeDuration = 0.15f, float shakeMagnitude = 0.15f)
		{
			if (!shaking) {
				shaking = true;
				shakeCoroutine = StartCoroutine (ShakeCo(shakeDuration, shakeMagnitude));
			}
		}
			
		private IEnumerator ShakeCo(float shakeDuration, float shakeMagnitude)
		{
			float pctComplete;
			float smoothDampen = 0;
			float x, y;

			float elapsed = 0.0f;
			while (elapsed < shakeDuration && shaking) {
				elapsed += Time.deltaTime;

				pctComplete = elapsed / shakeDuration;
				// Full strength for the first 75% of the duration, then a linear fade to zero. At
				// 87.5% complete, 4*0.875-3 = 0.5, so the damping is 0.5.
				smoothDampen = 1.0f - Mathf.Clamp (4.0f * pctComplete - 3.0f, 0.0f, 1.0f);

				x = Random.value * 2.0f - 1.0f; 
				y = Random.value * 2.0f - 1.0f;

				x *= shakeMagnitude * smoothDampen;
				y *= shakeMagnitude * smoothDampen;

				theCamera.transform.localPosition = new Vector3 (x, y, 0);

				yield return null;
			}

			// Reached either at the end of the duration or when shaking was cleared elsewhere;
			// both cases leave the camera centred.
			theCamera.transform.localPosition = Vector3.zero;
			shaking = false;
		}
	}
}
