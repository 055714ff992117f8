/*
 * Provides a key pickup that works like Collectable without deriving from it. It spins until
 * collected, then tweens up 10 units in 0.2 s and hides, and each level reset restores it.
 * Level.SetupKeys keeps or destroys the key by difficulty and assigns levelID, which
 * Level.CollectKey returns when the key's trigger is hit.
 */
using UnityEngine;
using DG.Tweening;

namespace Fenlano
{
	public class CollectableKey : MonoBehaviour
	{
        /// <summary>
        /// Must match a key in Level's active difficulty map, or SetupKeys destroys this key.
        /// </summary>
        public int difficulty;
        public int levelID;

        public Collider triggerCollider;
        public GameObject key;

        /// <summary>
        /// Degrees per second; the default of 1 takes 360 s per turn unless changed in the
        /// inspector.
        /// </summary>
        public float aniSpeedRotate = 1f;

        private bool isCollected;
        private bool initilized;

        private Vector3 initialPosition;
        private Quaternion initialRotation;
        private Tweener tweenMove;

        #region Init

        private void Awake()
        {
            Level.OnLevelReset += Level_OnLevelReset;
        }

        private void OnDestroy()
        {
            Level.OnLevelReset -= Level_OnLevelReset;
        }

        private void Init()
        {
            this.initialPosition = key.transform.position;
            this.initialRotation = key.transform.rotation;
            this.initilized = true;
        }

        #endregion

        public void Collect()
        {
            isCollected = true;
            triggerCollider.enabled = false;

            DoAnimation();
        }

        #region Event Handler

        private void Level_OnLevelReset()
        {
            // The first reset records the key's pose at that moment as the pose to restore.
            if (!initilized)
                Init();

            // Killing the tween before re-showing the key keeps its OnComplete from hiding the key
            // again.
            StopTweens();

            key.SetActive(true);
            triggerCollider.enabled = true;

            key.transform.position = initialPosition;
            key.transform.rotation = initialRotation;

            isCollected = false;
        }

        #endregion

        private void Update()
        {
            if (!isCollected)
                key.transform.Rotate(Vector3.forward * Time.deltaTime * aniSpeedRotate, Space.Self);
        }

        #region Animation

        private void StopTweens()
        {
            if (tweenMove != null)
            {
                tweenMove.Kill();
                tweenMove = null;
            }
        }

        private void DoAnimation()
        {
            tweenMove = key.transform.DOMove(key.transform.position + Vector3.up * 10, 0.2f)
                                                    .SetEase(Ease.InSine)
                                                    .OnComplete(() =>
                                                    {
                                                        key.SetActive(false);
                                                    });
        }

        #endregion
    }
}
