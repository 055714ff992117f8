/*
 * Tracks open windows as a stack and keeps one shared click-catching overlay directly beneath the
 * topmost window. Windows push themselves with RegisterOpenedWindow and pop with
 * DeregisterOpenedWindow. After each change, HandleUnderlay either shows, tints and moves the
 * overlay just below the top window, or hides it and restores map interaction when the stack is
 * empty. A click on the overlay closes the top window if that window allows closing from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using CaltaLia;

namespace Fenlano
{
    public class UIWindowManager : Singleton<UIWindowManager>
    {
        Stack<UIWindow> openedWindows;

        public Overlay underlay;
        public MapScreen mapScreen;

        private void Start()
        {
            // The instance is claimed in Start; a second manager destroys only this component, not
            // its GameObject.
            if (_instance == null)
            {
                _instance = this;
                Init();
            }
            else
            {
                Destroy(this);
            }
        }

        void Init()
        {
            openedWindows = new Stack<UIWindow>();
        }

        void OnUnderlayClick()
        {
            if (openedWindows.Count > 0)
            {
                var window = openedWindows.Peek();
                if (window.closeWithClickOutside)
                {
                    window.CloseWindow();
                }
            }
        }

        /// <summary>
        /// Tint priority: screens get the darkest dim, then windows with a close button, then
        /// click-outside windows get a fully transparent overlay that still catches clicks, and all
        /// others get 0.3 alpha.
        /// </summary>
        Color GetUnderlayColor(UIWindow window)
        {
            if (window.type == UIWindow.WindowType.Screen)
            {
                return new Color(0, 0, 0, 0.618f);
            }
            if (window.closeButton != null)
            {
                return new Color(0, 0, 0, 0.2f);
            }
            if (window.closeWithClickOutside)
            {
                return new Color(0, 0, 0, 0);
            }
            return new Color(0, 0, 0, 0.3f);
        }

        private void HandleUnderlay()
        {
            if (openedWindows.Count > 0)
            {
                DisableUI();

                var window = openedWindows.Peek();
                underlay.SetColor(GetUnderlayColor(window));
                // worldPositionStays true keeps the overlay's on-screen placement when it moves
                // under the window's parent.
                underlay.transform.SetParent(window.transform.parent, true);
                if (underlay.transform.parent != window.transform.parent)
                {
                    underlay.transform.SetSiblingIndex(window.transform.GetSiblingIndex());
                }
                else if (underlay.transform.GetSiblingIndex() < window.transform.GetSiblingIndex())
                {
                    // When the overlay is before the window, removing it shifts the window down
                    // one, so index - 1 lands right below it. For example, overlay 1 and window 4
                    // become overlay 3 and window 4.
                    underlay.transform.SetSiblingIndex(window.transform.GetSiblingIndex() - 1);
                }
                else
                {
                    // When the overlay is after the window, taking the window's index pushes the
                    // window up one. For example, window 2 and overlay 5 become overlay 2 and
                    // window 3.
                    underlay.transform.SetSiblingIndex(window.transform.GetSiblingIndex());
                }
            }
            else
            {
                EnableUI();
            }
        }

        public void RegisterOpenedWindow(UIWindow window)
        {
            openedWindows.Push(window);
            HandleUnderlay();
        }

        public void DeregisterOpenedWindow(UIWindow window)
        {
            // Only the top window can be removed; a mismatch is logged and the stack is left
            // unchanged.
            if (openedWindows.Count > 0)
            {
                if (window == openedWindows.Peek())
                {
                    openedWindows.Pop();
                    HandleUnderlay();
                }
                else
                {
                    Debug.Log("Something went wrong, check your code!");
                }
            }
        }

        private void EnableUI()
        {
            underlay.Hide();
            if (mapScreen != null)
            {
                mapScreen.SetInteractable(true);
            }
        }

        private void DisableUI()
        {
            // The overlay forwards its clicks to OnUnderlayClick until it is hidden.
            underlay.Show(OnUnderlayClick);
            if (mapScreen != null)
            {
                mapScreen.SetInteractable(false);
            }
        }
    }
}
