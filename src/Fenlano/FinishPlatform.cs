/*
 * Mirrors checkpoint progress on the finish platform. SetLocks takes one flag per checkpoint; it
 * sizes the green key strip and lights each key indicator on or off. SetActivated enables the
 * trigger only when activated, animates the two barriers open or snaps them shut, and swaps every
 * renderer between its on and off material sets. ExecuteInEditMode makes OnDisable run in the
 * editor as well, and it kills any barrier tween still running.
 */
using UnityEngine;
using DG.Tweening;

namespace Fenlano
{
    [ExecuteInEditMode]
    public class FinishPlatform : MonoBehaviour
    {
        public Collider triggerCollider;
        public GameObject bobyMiddle;
        public GameObject bobyEndLeft;
        public GameObject bobyEndRight;
        public GameObject barrierLeft;
        public GameObject barrierRight;
        public GameObject keysBgTile;
        public GameObject keysBgCap;

        [Header("-Renderers-")]
        public Renderer[] keys;
        public Renderer rendMiddle;
        public Renderer rendMarginLeft;
        public Renderer rendMarginRight;
        public Renderer rendBarrierLeft;
        public Renderer rendBarrierRight;

        [Header("-Materials-")]
        public Material matBarrierKeyOff;
        public Material matBarrierKeyOn;
        public Material matBarrierLockClosed;
        public Material matBarrierLockOpened;
        public Material matLedOff;
        public Material matLedOn;
        public Material matMarginOff;
        public Material matMarginOn;
        public Material matMarginTileOff;
        public Material matMarginTileOn;
        public Material matMiddleTileOff;
        public Material matMiddleTileOn;

        /// <summary>
        /// Holds the last SetActivated argument; UpdateMaterials reads it.
        /// </summary>
        private bool isActivated;
        private bool initilized;

        private Tweener tweenBarrier;

        #region Init

        private void OnDisable()
        {
            StopTweenBarrier();
        }

        private void Init()
        {
            initilized = true;
        }

        #endregion

        private void SetKeysCount(int keyCount)
        {
            // With zero keys, the strip background is hidden and no scaling is done.
            bool visible = keyCount > 0;
            keysBgTile.SetActive(visible);
            keysBgCap.SetActive(visible);

            if (visible)
            {
                float offGreenWidth       = 0.11f;
                float onGreenWidthMax     = 1.21f;
                float rightCapZPosAtMin   = -3.163678f;

                // Lerps the width from 0.11 at zero keys to 1.21 at eight. For example, 4 keys
                // gives t = 0.5 and a width of 0.66. Mathf.Lerp clamps t, so more than eight keys
                // stays at 1.21.
                keysBgTile.transform.localScale = new Vector3(Mathf.Lerp(offGreenWidth, onGreenWidthMax, ((float)keyCount) / 8f), 1, 1);
                // Moves the cap along x by the strip's scale, measured from the tile's x. With the
                // tile at x = 0 and a scale of 0.66, the cap lands at about -2.088.
                keysBgCap.transform.localPosition = new Vector3(keysBgTile.transform.localPosition.x + (rightCapZPosAtMin - keysBgTile.transform.localPosition.x) * keysBgTile.transform.localScale.x, keysBgCap.transform.localPosition.y, keysBgCap.transform.localPosition.z);
            }

            for (int i = 0; i < keys.Length; i++)
            {
                // Indicators past keyCount are hidden; a keyCount above keys.Length simply shows
                // them all.
                keys[i].gameObject.SetActive(i < keyCount);
            }
        }

        public void SetLocks(bool[] locksStates)
        {
            // locksStates must not be longer than keys, or the loop below indexes past the array.
            SetKeysCount(locksStates.Length);

            for (int i = 0; i < locksStates.Length; i++)
            {
                keys[i].sharedMaterial = locksStates[i] ? matBarrierKeyOn : matBarrierKeyOff;
            }
        }

        public void SetActivated(bool state)
        {
            if (!initilized)
                Init();

            isActivated = state;
            // Unlike checkpoints, the finish trigger is live only while activated.
            triggerCollider.enabled = isActivated;

            if (isActivated)
            {
                OpenBarrier();
            }
            else
            {
                // Deactivation closes the barriers instantly; only opening is animated.
                SetBarrier(0);
            }

            UpdateMaterials();
        }

        public OrientedPoint GetFinishPoint()
        {
            // The point lies 0.75 units along the middle piece's local up and carries the piece's
            // rotation.
            Vector3 finishPos = bobyMiddle.transform.position + bobyMiddle.transform.rotation * Vector3.up * 0.75f;
            return new OrientedPoint(finishPos, bobyMiddle.transform.rotation);
        }

        private void SetMaterial(Renderer renderer, int materialIndex, Material material)
        {
            // sharedMaterials returns a copy of the array, so the edited array must be assigned
            // back to take effect.
            Material[] materials = renderer.sharedMaterials;
            materials[materialIndex] = material;
            renderer.sharedMaterials = materials;
        }

        private void UpdateMaterials()
        {
            if(isActivated)
            {
                // Whole arrays are replaced here. The middle uses tile then LED; the margins use
                // margin, tile, then LED.
                rendMiddle       .sharedMaterials = new Material[] { matMiddleTileOn, matLedOn };
                rendMarginLeft   .sharedMaterials = new Material[] { matMarginOn, matMarginTileOn, matLedOn };
                rendMarginRight  .sharedMaterials = new Material[] { matMarginOn, matMarginTileOn, matLedOn };

                // The lock material sits in slot 2 on the left barrier but in slot 1 on the right.
                SetMaterial(rendBarrierLeft, 2, matBarrierLockOpened);
                SetMaterial(rendBarrierRight, 1, matBarrierLockOpened);
            }
            else
            {
                rendMiddle       .sharedMaterials = new Material[] { matMiddleTileOff, matLedOff };
                rendMarginLeft   .sharedMaterials = new Material[] { matMarginOff, matMarginTileOff, matLedOff };
                rendMarginRight  .sharedMaterials = new Material[] { matMarginOff, matMarginTileOff, matLedOff };

                SetMaterial(rendBarrierLeft, 2, matBarrierLockClosed);
                SetMaterial(rendBarrierRight, 1, matBarrierLockClosed);
            }
        }

        #region Animation

        private void SetBarrier(float openedValue)
        {
            // An openedValue of 0 means closed and 1 means each barrier turned 90° about Z in
            // opposite directions; 0.5 gives -45° on the left and 45° on the right.
            barrierLeft.transform .localEulerAngles = new Vector3(0, 180, -90 * openedValue);
            barrierRight.transform.localEulerAngles = new Vector3(0, 0, 90 * openedValue);
        }

        private void OpenBarrier()
        {
            StopTweenBarrier();

            //Just to make sure the barrier is closed
            SetBarrier(0);

            //Do the barrier animation.
            //We do not do any physical interactions here.
            tweenBarrier = DOTween.To(SetBarrier, 0f, 1f, 0.7f)
                                    .SetEase(Ease.OutSine)
                                    .SetDelay(0.3f);
        }

        private void StopTweenBarrier()
        {
            if (tweenBarrier != null)
            {
                tweenBarrier.Kill();
                tweenBarrier = null;
            }
        }

        #endregion
    }
}
