/*
 * Info window that wraps its content with 30 units of padding on every side, hangs the content
 * from the top center and registers itself as an Info window in Init.
 */
using UnityEngine;

namespace Fenlano
{
    public class UIWindowInfo : UIWindow
    {
        public RectTransform content;

        readonly int paddingTop = 30;
        readonly int paddingMargins = 30;
        readonly int paddingBottom = 30;

        protected override void Init()
        {
            base.Init();

            type = WindowType.Info;
            registeredWindow = true;
        }

        public override void Refresh()
        {
            RefreshLayout();

            base.Refresh();
        }

        private void RefreshLayout()
        {
            // For example, content of 400x150 gives a window of 460x210.
            rectTransform.sizeDelta = new Vector2(content.sizeDelta.x + paddingMargins * 2, paddingTop + content.sizeDelta.y + paddingBottom);
            content.anchorMax = content.anchorMin = new Vector2(0.5f, 1);
            content.pivot = new Vector2(0.5f, 1);
            content.anchoredPosition = new Vector2(0, -paddingTop);
        }

    }
}
