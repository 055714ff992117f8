/*
 * Popup bubble window that sizes itself around its content with fixed padding. It closes when it
 * loses selection or when it is clicked. After Show, closing is locked until OnShowFinished runs:
 * at once when the show is instant or there is no transition, otherwise from the transition's
 * event. While locked, Update switches the current EventSystem off. OnShowFinished unlocks closing
 * and selects the bubble. Callers supply the close and click callbacks through SetListeners.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CaltaLia;

namespace Fenlano
{
    public class UIWindowBubble : UIWindow, IDeselectHandler
    {
        public RectTransform content;
        public Button button;

        Action OnCloseWindow;
        Action OnClickWindow;

        readonly int paddingTop = 10;
        readonly int paddingMargins = 10;
        readonly int paddingBottom = 10;

        EventSystem eventSystem;
        bool canClose;

        private void Update()
        {
            // Disabling the EventSystem during the show blocks all UI input, not just input to
            // this bubble.
            if (!canClose)
            {
                eventSystem.enabled = false;
            }
            else if (!eventSystem.enabled)
            {
                eventSystem.enabled = true;
            }
        }

        public void SetListeners(Action OnCloseWindow, Action OnClickWindow)
        {
            this.OnCloseWindow = OnCloseWindow;
            this.OnClickWindow = OnClickWindow;
        }

        public void OnDeselect(BaseEventData data)
        {
            // Deselection is ignored while hidden or before the show finished, so selection
            // changes during opening do not close the bubble.
            if (isVisible && canClose)
            {
                this.Hide();
                OnCloseWindow?.Invoke();
            }
        }

        public override void Show(bool instant = false)
        {
            base.Show(instant);

            canClose = false;
            if (instant || shTransition == null)
            {
                OnShowFinished();
            }
        }

        protected override void Init()
        {
            base.Init();

            type = WindowType.Bubble;
            registeredWindow = false;
            eventSystem = EventSystem.current;
            button = gameObject.GetOrAddComponent_<Button>();
            // Removing before adding keeps a single listener if Init runs more than once.
            button.onClick.RemoveListener(OnButtonClick);
            button.onClick.AddListener(OnButtonClick);
            if (shTransition != null)
            {
                shTransition.OnShowFinished += OnShowFinished;
            }
        }

        void OnButtonClick()
        {
            this.Hide();
            OnClickWindow?.Invoke();
        }

        override public void Refresh()
        {
            RefreshButton();
            RefreshLayout();

            base.Refresh();
        }

        private void RefreshLayout()
        {
            // For example, content of 200x100 gives a bubble 220 wide and 120 tall.
            rectTransform.sizeDelta = new Vector2(content.sizeDelta.x + paddingMargins * 2, paddingTop + content.sizeDelta.y + paddingBottom);
            // Content hangs from the top center, paddingTop below the bubble's top edge.
            content.anchorMax = content.anchorMin = new Vector2(0.5f, 1);
            content.pivot = new Vector2(0.5f, 1);
            content.anchoredPosition = new Vector2(0, -paddingTop);
        }

        private void RefreshButton()
        {
            button.transition = Selectable.Transition.None;
        }

        private void OnShowFinished()
        {
            canClose = true;
            // Selecting the bubble means a later click elsewhere deselects it, which triggers
            // OnDeselect.
            eventSystem.SetSelectedGameObject(gameObject);
        }
    }
}
