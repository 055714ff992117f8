/*
 * Paged help window. GoToPage shows one help image with its text, updates the page dots, and
 * labels the OK button Next or OK depending on whether more pages follow. Pressing OK or the
 * full-size invisible button only invokes the OK callback without hiding, so paging and closing
 * are left to the caller. The show transition can be set to start from a screen point.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Fenlano
{
    public class HelpGameplayWindow : HelpWindow
    {
        [Space(10)]
        public UIItem[] helpImages;
        public string[] helpTexts;
        public TextMeshProUGUI helpLabel;
        public PageDotsDisplay pageDotsDisplay;
        public UIButton buttonBigInvisible;

        private int currentPage;
        private UISHTScaleWithAlphaFromPoint transition;
        private Canvas parentCanvas;

        protected override void Init()
        {
            base.Init();
            transition = GetComponent<UISHTScaleWithAlphaFromPoint>();
            parentCanvas = GetComponentInParent<Canvas>();
            buttonBigInvisible.AddListener(OnButtonBigInvisible);
        }

        /// <summary>
        /// Converts the screen point into the parent rect's local space using the canvas camera and
        /// sets it as the transition start; does nothing when the transition or parent Canvas was
        /// not found in Init.
        /// </summary>
        public void SetScreenPointForTransition(Vector3 screenPoint)
        {
            if(transition != null && parentCanvas != null)
            {
                Vector2 pos = new Vector2();
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform.parent as RectTransform, (Vector2)screenPoint, parentCanvas.worldCamera, out pos);
                transition.SetStartPosition(pos);
            } 
        }

        public void ResetScreenPointForTransition()
        {
            if (transition != null && parentCanvas != null)
            {
                transition.ResetStartPosition();
            }
        }

        void OnButtonBigInvisible()
        {
            OnOkButton();
        }

        /// <summary>
        /// Unlike the base version, does not hide the window.
        /// </summary>
        protected override void OnOkButton()
        {
            if (OnOk != null)
            {
                OnOk();
            }
        }

        /// <summary>
        /// pageIndex must be valid for helpTexts and helpImages. The button text depends on
        /// helpImages length: with 3 images, pages 0 and 1 say Next and page 2 says OK. buttonOk
        /// must be a UIButtonAngledIconText or the cast throws.
        /// </summary>
        public void GoToPage(int pageIndex, bool instant)
        {
            helpLabel.text = helpTexts[pageIndex];
            pageDotsDisplay.SetPageIndex(pageIndex);
            if(pageIndex < helpImages.Length - 1)
            {
                ((UIButtonAngledIconText)buttonOk).SetText("Next");
            }
            else
            {
                ((UIButtonAngledIconText)buttonOk).SetText("OK");
            }
            buttonOk.Refresh();

            for (int i = 0; i < helpImages.Length; i++)
            {
                if(i == pageIndex)
                {
                    helpImages[i].Show(instant);
                }
                else
                {
                    helpImages[i].Hide(instant);
                }
            }
        }
    }
}
