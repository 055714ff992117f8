/*
 * Central UI component holding scene references for menus, currency displays, canvases and the
 * black transition screen. Init must run first: it stores the menu and game UIs, initialises the
 * map, subscribes to ScrollCamera's static drag events and raises OnLoaded one frame later.
 * Interactivity is a single flag mirrored onto the EventSystem. It is switched off during camera
 * drags and transition screens, and switched back on when they end.
 */
namespace Fenlano
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class UI : MonoBehaviour, ILoadable
    {
        // Core
        public EventSystem eventSystem;
        private MenuUI menuUI;
        private GameUI gameUI;

        // Components
        public MenuUI componentMenuUI;
        public GameUI componentGameUI;
        public UIButton buttonSettings;
        public UIButton buttonHelp;
        public CurrencyDisplay starsDisplay;
        public CurrencyParticles coinParticles;
        public CirclesAnimation circlesAnimation;
        public Camera mainUICamera;
        public Canvas canvasMap;
        public Canvas canvasMain;
        public BlackScreen blackScreen;
        public GameObject blackScreenLoading;
        public GameObject loadingIndicator;
        public GameObject lockScreenImage;
        public Overlay overlay;

        // Event methods
        public event System.Action OnLoaded;

        // Properties
        public bool interactable { get; private set; }

        public void Init()
        {
            menuUI = componentMenuUI;
            gameUI = componentGameUI;

            menuUI.mapScreen.map.Init();

            // Static events; they are unsubscribed in OnDestroy.
            ScrollCamera.OnDragStarted += ScrollCamera_OnDragStarted;
            ScrollCamera.OnDragFinished += ScrollCamera_OnDragFinished;

            // Runs as a coroutine, so this component's GameObject must be active when Init is
            // called.
            StartCoroutine(WaitOneFrameAndFireOnLoaded());
        }

        private IEnumerator WaitOneFrameAndFireOnLoaded()
        {
            // Need to wait to let the "Awake" events of the "MonoBehaviour" components run
            yield return null;

            OnLoaded?.Invoke();
        }

        public void SetScreenLocked(bool state)
        {
            loadingIndicator.SetActive(state);
            lockScreenImage.SetActive(state);
        }

        public void SetInteractable(bool state)
        {
            // Setting the flag also enables or disables the whole EventSystem, so input through it
            // stops while the flag is false.
            interactable = state;
            
            EnableEventSystem(interactable);
        }

        public void EnableEventSystem(bool state)
        {
            eventSystem.enabled = state;
        }

        public void ShowTransitionScreen(float fadeTime = 0.2f, System.Action onComplete = null, bool showLoading = false)
        {
            // Input is turned off before the fade starts and stays off afterwards; only
            // HideTransitionScreen or a finished camera drag turns it back on.
            SetInteractable(false);

            // The loading overlay is shown or hidden immediately, not faded.
            blackScreenLoading.SetActive(showLoading);

            blackScreen.FadeIn(fadeTime, onComplete);
        }

        public void HideTransitionScreen(float fadeTime = 0.2f, System.Action onComplete = null)
        {
            blackScreenLoading.SetActive(false);

            // Wrapping onComplete in a lambda means BlackScreen always gets a callback. Input is
            // therefore re-enabled after the fade and its two-frame delay, even when the caller
            // passes null.
            blackScreen.FadeOut(fadeTime, () =>
            {
                SetInteractable(true);

                onComplete?.Invoke();
            });
        }

        public void SetFadedTransitionScreen()
        {
            // Makes the screen opaque at once without touching the interactable flag or the
            // loading overlay.
            blackScreen.SetFaded();
        }

        public MenuUI GetMenuUI()
        {
            return menuUI;
        }

        public GameUI GetGameUI()
        {
            return gameUI;
        }

        private void ScrollCamera_OnDragStarted()
        {
            SetInteractable(false);
        }

        private void ScrollCamera_OnDragFinished()
        {
            SetInteractable(true);
        }

        private void OnDestroy()
        {
            // Removing both handlers stops later drags from toggling the EventSystem through a
            // destroyed UI.
            ScrollCamera.OnDragStarted -= ScrollCamera_OnDragStarted;
            ScrollCamera.OnDragFinished -= ScrollCamera_OnDragFinished;
        }
    }
}
