/*
 * Dialog window with a centered title above a content rect and a close button near the top-right
 * corner. The window size comes from the content size, the title's preferred height and fixed
 * paddings. Init sets the window type, marks it as registered and, when a transition exists, gives
 * it linear 0.15 s show and hide tweens. Refresh lays out the title and content, then places the
 * close button, then runs the base refresh.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using CaltaLia;

namespace Fenlano
{
    public class UIWindowDialog : UIWindow
    {
        public TextMeshProUGUI titleField;
        public RectTransform content;

        public string title = "Title";

        readonly int closeButtonWidth = 60;
        readonly int closeButtonHeight = 32;
        readonly float closeButtonRightPadding = 4f;
        readonly float closeButtonTopPadding = 4.5f;
        readonly float titleFontSize = 36;
        readonly int paddingTitleContent = 20;
        readonly int paddingTop = 24;
        readonly int paddingMargins = 40;
        readonly int paddingBottom = 40;

        public void SetTitle(string title)
        {
            this.title = title;
            // The title is stored even when there is no text field to show it.
            if (titleField != null)
            {
                titleField.text = title;
            }
        }

        protected override void Init()
        {
            base.Init();

            type = WindowType.Dialog;
            registeredWindow = true;

            if (shTransition != null)
            {
                shTransition.showDuration = 0.15f;
                shTransition.showEase = Ease.Linear;

                shTransition.hideDuration = 0.15f;
                shTransition.hideEase = Ease.Linear;
            }
        }

        public override void Refresh()
        {
            RefreshLayout();
            RefreshCloseButton();

            base.Refresh();
        }

        private void RefreshLayout()
        {
            // The font size is set before measuring so the preferred height matches the size
            // actually used.
            if (titleField != null) titleField.fontSize = titleFontSize;
            var height = titleField != null ? titleField.GetPreferredValues().y : 0;
            // For example, content of 300x200 with a 40-high title gives 380 wide and 24 + 40 + 20
            // + 200 + 40 = 324 tall.
            rectTransform.sizeDelta = new Vector2(content.sizeDelta.x + paddingMargins * 2, paddingTop + height + paddingTitleContent + content.sizeDelta.y + paddingBottom);

            if (titleField != null)
            {
                titleField.alignment = TextAlignmentOptions.Center;
                titleField.rectTransform.sizeDelta = new Vector2(content.sizeDelta.x, height);
                titleField.rectTransform.anchorMax = titleField.rectTransform.anchorMin = new Vector2(0.5f, 1);
                // Placed half the title height below paddingTop, so with a centered pivot its top
                // edge sits at paddingTop.
                titleField.rectTransform.anchoredPosition = new Vector2(0, -paddingTop - height / 2);
            }

            content.anchorMax = content.anchorMin = new Vector2(0.5f, 1);
            content.pivot = new Vector2(0.5f, 1);
            // Content starts below the top padding, the title and the title-to-content gap.
            content.anchoredPosition = new Vector2(0, -paddingTop - height - paddingTitleContent);
        }

        private void RefreshCloseButton()
        {
            if (closeButton != null)
            {
                closeButton.rectTransform.sizeDelta = new Vector2(closeButtonWidth, closeButtonHeight);
                // Integer division makes 60 / 2 = 30 and 32 / 2 = 16, giving a center 34 left and
                // 20.5 down from the anchor. With a top-right anchor and centered pivot, that
                // leaves gaps of 4 and 4.5 from the corner.
                closeButton.rectTransform.anchoredPosition = new Vector2(-closeButtonWidth / 2 - closeButtonRightPadding, -closeButtonHeight / 2 - closeButtonTopPadding);
            }
        }

    }
}
