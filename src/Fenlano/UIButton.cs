/*
 * Wraps a Unity Button on the same GameObject as a UIItem, adding a background hotspot image and
 * click-listener helpers that never register the same call twice. Init runs from UIItem's Awake
 * and caches the Button, and Refresh sizes the hotspot before running the base Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Fenlano
{
    public class UIButton : UIItem
    {
        public Button button;
        public Image hotspot;
        [Space(5)]		
        public bool autosizeHotspot = true; // auto resize hotspot using size of the button, usually it is slightly bigger
        // ----------------------------------------------
        // custom functions

        protected override void Init()
        {
            base.Init ();

            this.button = this.gameObject.GetComponent<Button>();
        }

        public override void Refresh()
        {
            RefreshHotspot();

            base.Refresh ();
        }

        void RefreshHotspot()
        {
            if(this.hotspot != null)
            {
                // Index 0 makes the hotspot the first child, so it is drawn behind the button's
                // other children.
                this.hotspot.rectTransform.SetSiblingIndex(0);

                if(this.autosizeHotspot)
                {
                    this.hotspot.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                    this.hotspot.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                    this.hotspot.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                    this.hotspot.rectTransform.anchoredPosition = Vector2.zero;
                    // The hotspot is centred on the button, as wide as it and twice as tall, so a
                    // 200 by 42 button gets a 200 by 84 hotspot.
                    this.hotspot.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, this.rectTransform.sizeDelta.y * 2f);
                }
            }
        }

        public void SetInteractable(bool state)
        {
            this.button.interactable = state;
        }

        public void AddListener(UnityAction call)
        {
            // Removing first keeps the call registered only once, even when AddListener runs again
            // for the same delegate, as it does on every Refresh of an angled button.
            button.onClick.RemoveListener(call);
            button.onClick.AddListener(call);
        }

        public void RemoveListener(UnityAction call)
        {
            button.onClick.RemoveListener(call);
        }

        public virtual void RemoveAllListeners()
        {
            button.onClick.RemoveAllListeners();
        }
    }
}
