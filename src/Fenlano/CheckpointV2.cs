/*
 * Shows a checkpoint as activated or not by toggling its trigger collider and swapping the LED and
 * body materials on four mesh pieces. Level.SetCheckpointV2Activated drives it during play, and
 * the static Level.OnLevelReset event sets it back to not activated. The renderers are looked up
 * lazily on the first SetActivated call, so the four GameObjects must be assigned by then.
 * Subscription happens in Awake and is removed in OnDestroy.
 */
using UnityEngine;

namespace Fenlano
{
	public class CheckpointV2 : CustomMonoBehaviour
	{
		public int					checkpointNumber;
        public bool                 isSpawnpoint;
		[HideInInspector] public
		OrientedPoint				spawnpoint = OrientedPoint.zero;
        [HideInInspector] public
		bool 						isActivated;

		public Collider				triggerCollider;

		public GameObject			bobyMiddle;
		public GameObject			bobyEndLeft;
		public GameObject			bobyEndRight;
        public GameObject           bobySpawnpoint;
        private Renderer            bobyMiddleRenderer;
        private Renderer            bobyEndLeftRenderer;
        private Renderer            bobyEndRightRenderer;
        private Renderer            bobySpawnpointRenderer;

        public Material             materialLedActivated;
        public Material             materialLedNotActivated;
        public Material             materialBodyActivated;
        public Material             materialBodyNotActivated;

		private bool 				initilized;

		private void Awake()
		{
			// The event is static and outlives this object, which is why OnDestroy must
			// unsubscribe.
			Level.OnLevelReset += Level_OnLevelReset;
		}

		private void OnDestroy()
		{
			Level.OnLevelReset -= Level_OnLevelReset;
		}

		private void Init()
		{
			initilized = true;

            bobyMiddleRenderer   = bobyMiddle.GetComponent<Renderer>();
            bobyEndLeftRenderer  = bobyEndLeft.GetComponent<Renderer>();
            bobyEndRightRenderer = bobyEndRight.GetComponent<Renderer>();
            bobySpawnpointRenderer = bobySpawnpoint.GetComponent<Renderer>();
        }

		private void Level_OnLevelReset()
		{
			SetActivated(false);
		}

		public void SetActivated(bool state)
		{
			// Caches the four renderers on first use, whether the first call comes from the level
			// or from a reset.
			if (!initilized)
				Init();

			if (state)
			{
				isActivated = true;
				// Turning the trigger off stops the checkpoint from firing again until a reset
				// re-enables it.
				triggerCollider.enabled = false;
                
                // The middle piece's array is the template: slot 0 is the LED and slot 1 the body.
                // The same array is then assigned to both end pieces, so they take on all of the
                // middle piece's slots.
                var mats = bobyMiddleRenderer.sharedMaterials;
                mats[0] = materialLedActivated;
                mats[1] = materialBodyActivated;
                bobyMiddleRenderer  .sharedMaterials = mats;
                bobyEndLeftRenderer .sharedMaterials = mats;
                bobyEndRightRenderer.sharedMaterials = mats;

                // The spawnpoint mesh keeps its body in slot 2, so its own array is read and
                // edited separately.
                mats = bobySpawnpointRenderer.sharedMaterials;
                mats[0] = materialLedActivated;
                mats[2] = materialBodyActivated;
                bobySpawnpointRenderer.sharedMaterials = mats;
			}
			else
			{
				isActivated = false;
				triggerCollider.enabled = true;


                var mats = bobyMiddleRenderer.sharedMaterials;
                mats[0] = materialLedNotActivated;
                mats[1] = materialBodyNotActivated;
                bobyMiddleRenderer  .sharedMaterials = mats;
                bobyEndLeftRenderer .sharedMaterials = mats;
                bobyEndRightRenderer.sharedMaterials = mats;

                mats = bobySpawnpointRenderer.sharedMaterials;
                mats[0] = materialLedNotActivated;
                mats[2] = materialBodyNotActivated;
                bobySpawnpointRenderer.sharedMaterials = mats;
			}
		}
	}
}
