/*
 * CurrencyDisplay shows an integer and briefly pulses the text's scale whenever the value changes.
 * MenuUI builds a state machine with a map state and an empty state, ticks it every frame, and
 * switches states on request. A level chosen in the map state comes back through Map_OnSelectLevel
 * and is re-raised as OnSelectLevel. FadeToState runs any state change behind a transition screen.
 * Init must run before GoToMap or GoToEmpty, because the state machine only exists after it;
 * Update does nothing until then.
 */
using DG.Tweening;
using Fenlano;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CurrencyDisplay : UIItem
{
    public TMPro.TextMeshProUGUI valueField;
    public RectTransform container;
    private DG.Tweening.Tweener tweenScale;
    /// <summary>
    /// Starts at -1, so the first SetValue with any non-negative number counts as a change;
    /// AddValue before any SetValue adds to -1 (AddValue(5) shows 4).
    /// </summary>
    private int currentValue = -1;

    public void AddValue(int value)
    {
        SetValue(currentValue + value);
    }

    public void SetValue(int value)
    {
        // Only a changed value rewrites the text and restarts the pulse; the layout rebuild below
        // runs either way.
        if (currentValue != value)
        {
            valueField.text = value.ToString();
            currentValue = value;

            // The running pulse is killed first so two tweens never drive the same scale at once.
            if (tweenScale != null)
            {
                tweenScale.Kill();
                tweenScale = null;
            }

            // Drives a value from 1 down to 0 over 0.25 s with an OutCubic ease;
            // SetPulseTransitionValue turns it into the text scale.
            tweenScale = DG.Tweening.DOTween.To(SetPulseTransitionValue, 1, 0, 0.25f).SetEase(DG.Tweening.Ease.OutCubic);
        }

        if (container != null)
        {
            // Forces the container's layout to update now so it fits the new text width.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(container);
        }
    }

    private void SetPulseTransitionValue(float value)
    {
        // A value of 1 gives scale 1.5, 0.5 gives 1.25, and 0 returns to 1.
        valueField.rectTransform.localScale = Vector3.one * (1 + 0.5f * value);
    }
}

namespace Fenlano
{
    public class MenuUIDelegates
    {
        public delegate void SelectLevel(int levelID);
    }

    public class MenuUI : MonoBehaviour
    {
        public event System.Action OnInitialized;
        public event MenuUIDelegates.SelectLevel OnSelectLevel;

        public MapScreen mapScreen;
        public SelectCurrentSphereWindow selectCurrentSphereWindow;
        public LevelDetailsWindow levelDetailsWindow;
        public SettingsWindow settingsWindow;
        public LockedLevelWindow lockedLevelWindow;
        public HelpGameplayWindow helpGameplayWindow;
        public UIButton buttonRemoveAds;

        public UI UI;

        public StateMachine stateMachine;

        public void Init(SharedData shared)
        {
            // The map state gets Map_OnSelectLevel, so level picks made on the map reach
            // OnSelectLevel subscribers.
            stateMachine = new StateMachine();
            stateMachine.AddState(new StateMap(stateMachine, shared, mapScreen, Map_OnSelectLevel));
            stateMachine.AddState(new StateEmpty(stateMachine, shared));
        }

        public void FadeToState(System.Action stateChangingAction)
        {
            // This runs once the transition screen has finished showing: the state changes while
            // the screen covers the menu, then the screen hides over 0.2 s.
            System.Action actionFade = () =>
            {
                stateChangingAction();

                UI.HideTransitionScreen(0.2f, null);
            };

            UI.ShowTransitionScreen(0.2f, actionFade, false);
        }

        private void Update()
        {
            // Stays null until Init runs.
            if (stateMachine != null)
            {
                stateMachine.Update();
            }
        }

        public UI GetUI()
        {
            return UI;
        }

        public void ShowSettings(string playerName, bool isGameCenterConnected, float soundVolume, float musicVolume, Vector3 screenPoint)
        {
            // The origin is set before Show so it is in place when the show transition starts.
            settingsWindow.SetScreenPointForTransition(screenPoint);
            settingsWindow.Show();
            settingsWindow.SetDetails(playerName, isGameCenterConnected, soundVolume, musicVolume);
        }

        public void GoToEmpty()
        {
            stateMachine.ChangeState(typeof(StateEmpty), false);
        }

        public void GoToMap()
        {
            stateMachine.ChangeState(typeof(StateMap), false);
        }

        void Map_OnSelectLevel(int levelID)
        {
            // Null when nothing has subscribed.
            if (OnSelectLevel != null)
            {
                OnSelectLevel(levelID);
            }
        }

        private void FireInitialized()
        {
            if (OnInitialized != null)
            {
                OnInitialized();
            }
        }
    }
}
