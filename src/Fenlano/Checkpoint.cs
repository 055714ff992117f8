/*
 * Collectible checkpoint that idles with spinning key and frame parts and a shine turned toward
 * the camera, and plays a short collect animation when activated. It listens to Level.OnLevelReset
 * for its whole lifetime. Each reset deactivates it and fetches the camera that the shine faces.
 * Its body's starting local pose is captured on the first SetActivated call and restored on every
 * deactivation.
 */
using UnityEngine;
using DG.Tweening;

namespace Fenlano
{
	public class Checkpoint : CustomMonoBehaviour 
	{
		public int checkpointNumber;
		public bool isActivated;
		public Collider triggerCollider;
		public GameObject body;
		public GameObject partKey;
		public GameObject partFrame;
		public GameObject partShineContainer;
		public GameObject partShine;

		public float aniSpeedRotateKey = 90f;
		public float aniSpeedRotateFrame = -90f;
		public float aniSpeedRotateShine = 20f;

		private bool initilized;
		private Vector3 initialPosition;
		private Quaternion initialRotation;
		private Camera theCamera;
		private Tweener tweenCollect;

		private void Awake()
		{
			// Subscribed in Awake and removed in OnDestroy, so the static event never calls back
			// into a destroyed checkpoint.
			Level.OnLevelReset += Level_OnLevelReset;
		}

		private void OnDestroy()
		{
			Level.OnLevelReset -= Level_OnLevelReset;
		}

		private void Update()
		{
			if (initilized && !isActivated) {
				partKey.transform.Rotate (Vector3.up * Time.deltaTime * aniSpeedRotateKey, Space.Self);
				partFrame.transform.Rotate (Vector3.up * Time.deltaTime * aniSpeedRotateFrame, Space.Self);
				// Rotates the container to look along the line from the camera to the shine, which
				// keeps the shine's flat face turned toward the viewer.
				partShineContainer.transform.rotation = Quaternion.LookRotation (partShine.transform.position - theCamera.transform.position);
				partShine.transform.Rotate (Vector3.forward * Time.deltaTime * aniSpeedRotateShine, Space.Self);
			}
		}

		private void Init() {
			initialPosition = body.transform.localPosition;
			initialRotation = body.transform.localRotation;

			initilized = true;
		}

		void Level_OnLevelReset()
		{
			SetActivated (false);
			theCamera = CameraOperator.Instance.theCamera;
		}

		public void SetActivated(bool state) {
			if (!initilized)
				Init ();

			if (state) {
				isActivated = true;
				// Disabling the trigger stops the same checkpoint from being collected again until
				// the next reset.
				triggerCollider.enabled = false;

				StartCollectAnimation ();
			} else {
				StopCollectAnimation ();

				isActivated = false;
				triggerCollider.enabled = true;

				partKey.SetActive (true);
				partFrame.SetActive (true);
				partShine.SetActive (true);

				body.transform.localPosition = initialPosition;
				body.transform.localRotation = initialRotation;
			}
		}

		void StopCollectAnimation()
		{
			if (tweenCollect != null) {
				// Kill(false) stops the tween without completing it, so the OnComplete that hides
				// the parts does not run; the parts are re-shown right after.
				tweenCollect.Kill (false);
				tweenCollect = null;
			}
		}

		private void StartCollectAnimation()
		{
			// Moves the body to local position (0,0,10) over 0.2 seconds, then hides the visible
			// parts while the body itself stays active.
			tweenCollect = body.transform.DOLocalMove (Vector3.forward * 10, 0.2f).SetEase (Ease.InSine).OnComplete (() => 
			{
				partKey.SetActive(false);
				partFrame.SetActive(false);
				partShine.SetActive(false);
			});
		}
	}
}
