/*
 * Provides a pickup that spins about its local Z axis until collected. Collect disables its
 * trigger, tweens the container 10 units up over 0.2 s, and then hides it. Each Level.OnLevelReset
 * kills any running tween, shows the container again, and restores the stored pose. That pose is
 * captured on the first reset from the container's pose at that moment.
 */
using UnityEngine;
using DG.Tweening;

namespace Fenlano
{
	public class Collectable : MonoBehaviour
	{
        public CollectableTypes type;
        public Collider trigger;
        public GameObject container;

        private Vector3 initialPosition;
        private Quaternion initialRotation;
        private Tweener tweenMove;
        private bool isCollected;
        private bool initilized;
        /// <summary>
        /// Degrees per second; at 90 the container makes a full turn every 4 s.
        /// </summary>
        private float rotateSpeed = 90;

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
            this.initialPosition = container.transform.position;
            this.initialRotation = container.transform.rotation;
            this.initilized = true;
        }

        #endregion

        public void Collect()
        {
            isCollected = true;
            trigger.enabled = false;

            DoAnimation();
        }

        #region Event Handler

        private void Level_OnLevelReset()
        {
            if (!initilized)
                Init();

            // The tween must be killed first; otherwise it would keep moving the container, and
            // its OnComplete would hide it again after the reset.
            StopTweens();

            container.SetActive(true);
            trigger.enabled = true;

            container.transform.position = initialPosition;
            container.transform.rotation = initialRotation;

            isCollected = false;
        }

        #endregion

        private void Update()
        {
            if(!isCollected)
                container.transform.Rotate(Vector3.forward * Time.deltaTime * rotateSpeed, Space.Self);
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
            // The target is taken from the current position along world up, so a mid-spin pickup
            // rises straight up.
            tweenMove = container.transform.DOMove(container.transform.position + Vector3.up * 10, 0.2f)
                                                    .SetEase(Ease.InSine)
                                                    .OnComplete(() => 
                                                    {
                                                        container.SetActive(false); 
                                                    });
        }

        #endregion

        /// <summary>
        /// The default does nothing; subclasses that vary by group override it.
        /// </summary>
        public virtual void SetAppearanceForGroup(CollectableGroups collectableGroup)
        {

        }
    }
}
