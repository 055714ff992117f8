/*
 * A horizontal sphere picker driven by a ScrollRectController. It keeps a current index, snaps to
 * the item nearest the centre when scrolling stops, and steps one item with GoLeft and GoRight.
 * Every index change is clamped, updates the arrow buttons and raises OnIndexSet. Each frame,
 * every item's distance from the centre is recomputed. Padding added in Awake lets the first and
 * last items sit in the middle of the viewport.
 */
using Fenlano;
using CaltaLia;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
    public class SphereModelDisplay : MonoBehaviour
    {
        public delegate void IndexSetHandler(int index);
        public event IndexSetHandler OnIndexSet;

        public SphereSelectScrollItem[] targets;
        public ScrollRectController controller;
        public RectTransform leftPadding;
        public RectTransform rightPadding;
        public Button leftButton;
        public Button rightButton;

        private int currentIndex;

        public void SetIndex(int index)
        {
            SetCurrentIndex(index);
            // The scroll position is reset to zero before jumping to the target item without
            // animation.
            controller.scrollRect.normalizedPosition = Vector2.zero;
            controller.SetToChild(targets[currentIndex].rectTransform, false);
            SetButtonsState();
        }

        public int GetIndex()
        {
            return currentIndex;
        }

        private void Awake()
        {
            // Padding is sized in Awake, before Init or any scrolling uses the item positions.
            SetPaddings();
        }

        public void Init()
        {
            // Distances are filled in before each item's first Update so the items read valid
            // values.
            UpdateDistancesToCenters(targets);

            for (int i = 0; i < targets.Length; i++)
            {
                SphereSelectScrollItem item = targets[i];
                item.Update();
            }
        }

        private void SetPaddings()
        {
            Vector3[] corners = new Vector3[4];
            controller.scrollRect.viewport.GetLocalCorners(corners);
            // Local corner 0 is bottom-left and corner 2 is top-right, so their x difference is
            // the width.
            float vw = corners[2].x - corners[0].x;

            targets[0].rectTransform.GetLocalCorners(corners);
            float vf = corners[2].x - corners[0].x;
            targets[targets.Length - 1].rectTransform.GetLocalCorners(corners);
            float vl = corners[2].x - corners[0].x;

            // Half the spare width on each side lets an end item sit centred; viewport 800 and
            // item 300 give 250, and an item wider than the viewport gives 0.
            leftPadding.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (vw - vf) > 0 ? (vw - vf) / 2 : 0);
            rightPadding.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (vw - vl) > 0 ? (vw - vl) / 2 : 0);
        }

        private void Start()
        {
            controller.OnScrollingStarted += Controller_OnScrollingStarted;
            controller.OnScrollingFinished += Controller_OnScrollingFinished;
            controller.OnArrived += Controller_OnArrived;
        }

        private void SetCurrentIndex(int index)
        {
            currentIndex = index;
            // Out-of-range requests are clamped before the buttons and OnIndexSet see them.
            currentIndex = Mathf.Clamp(currentIndex, 0, targets.Length - 1);

            SetButtonsState();

            if (OnIndexSet != null)
            {
                OnIndexSet(currentIndex);
            }
        }

        private void Controller_OnArrived()
        {
            targets[currentIndex].OnScrollArrived();
        }

        private void Controller_OnScrollingStarted()
        {
            targets[currentIndex].OnScrollStarted();
        }

        private void Update()
        {
            UpdateDistancesToCenters(targets);
        }

        private void UpdateDistancesToCenters(SphereSelectScrollItem[] targets)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                SphereSelectScrollItem target = targets[i];
                target.distanceToCenter = controller.GetDistanceFromCenter(target.rectTransform);
            }
        }

        private void Controller_OnScrollingFinished()
        {
            int targetIndex = 0;
            // Picks the item nearest the centre; with equal distances the earlier index wins,
            // because the test is a strict less-than.
            GetSnapTargetChild(targets, out targetIndex);
            SetCurrentIndex(targetIndex);
            controller.ScrollToChild(targets[currentIndex].rectTransform, false);
        }

        public void GoLeft()
        {
            // Stepping past either end is clamped by SetCurrentIndex, so at index 0 GoLeft scrolls
            // back to item 0.
            currentIndex--;
            SetCurrentIndex(currentIndex);
            controller.ScrollToChild(targets[currentIndex].rectTransform, false);
        }

        public void GoRight()
        {
            currentIndex++;
            SetCurrentIndex(currentIndex);
            controller.ScrollToChild(targets[currentIndex].rectTransform, false);
        }

        private void SetButtonsState()
        {
            // With a single item, both arrows are disabled.
            rightButton.interactable = currentIndex != targets.Length - 1;
            leftButton.interactable = currentIndex != 0;
        }

        public RectTransform GetSnapTargetChild(SphereSelectScrollItem[] targets, out int index)
        {
            // With no targets, this returns null and index 0.
            float minDist = float.MaxValue;
            RectTransform minRect = null;
            index = 0;

            for (int i = 0; i < targets.Length; i++)
            {
                RectTransform currTransf = targets[i].rectTransform;
                float dstc = controller.GetDistanceFromCenter(currTransf);

                if (dstc < minDist)
                {
                    index = i;

                    minDist = dstc;
                    minRect = currTransf;
                }
            }

            return minRect;
        }
    }
}
