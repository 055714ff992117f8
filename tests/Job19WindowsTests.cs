/*
 * Builds the game's UI windows by hand, as their prefabs would be, and checks how they stack, tint
 * the underlay and pass clicks on to handlers. BuildWindowManager runs first: it creates the
 * UIWindowManager with its Overlay underlay and runs a frame so the stack exists before any window
 * is shown. BuildWindow and the Button, Add and WireVolumes helpers set each window's fields while
 * its object is inactive; the sound tests reuse WireVolumes and Button. Each test clicks buttons
 * through their onClick events and runs about 20 frames for show and hide transitions to finish.
 */
using System;
using System.Collections.Generic;
using Fenlano;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fenlano.Tests
{
    public class Job19WindowsTests : EngineTest
    {
        /// <summary>
        /// The UIButton is added to an object that already has a Button, and clicks go through its
        /// button.onClick.
        /// </summary>
        internal static UIButton Button(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<Button>();
            return go.AddComponent<UIButton>();
        }

        /// <summary>
        /// Each call makes a new object holding only that component.
        /// </summary>
        internal static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

        // The scene's window manager with its underlay (an Overlay button over an image).
        static Overlay BuildWindowManager()
        {
            var underlayGo = new GameObject("Underlay");
            // The underlay's Button targets its own Image, and that Image's colour is the tint the
            // tests read.
            underlayGo.AddComponent<Button>().targetGraphic = underlayGo.AddComponent<Image>();
            var underlay = underlayGo.AddComponent<Overlay>();
            Add<UIWindowManager>("UIWindowManager").underlay = underlay;
            EngineLoop.RunFrame();                                      // its Start sets up the stack
            return underlay;
        }

        // A window as its prefab is made: parts first, then the script with its fields, a show/hide
        // transition, starting hidden.
        static T BuildWindow<T>(Action<T> wire) where T : UIWindow
        {
            var go = new GameObject(typeof(T).Name);
            var close = Button("Close");
            // The object stays inactive while the transition, the window script and its fields are
            // added, so the window is fully wired when it first becomes active.
            go.SetActive(false);
            go.AddComponent<UIShowHideTransition>();
            var window = go.AddComponent<T>();
            window.closeButton = close;
            wire(window);
            go.SetActive(true);
            // Every built window starts hidden, so a later Show is what puts it on the stack.
            window.Hide(true);
            return window;
        }

        /// <summary>
        /// The four volume controls shared by the settings and pause windows and the sound tests'
        /// volume screen.
        /// </summary>
        internal static void WireVolumes(SoundVolumesScreen s)
        {
            s.buttonSound = Button("Sound"); s.buttonMusic = Button("Music");
            s.sliderSound = Add<Slider>("SliderSound"); s.sliderMusic = Add<Slider>("SliderMusic");
        }

        [Fact]
        public void SettingsShownFromMenu_StacksWithUnderlay_SavesNameAndVolumes_Closes()
        {
            var underlay = BuildWindowManager();
            var settings = BuildWindow<SettingsWindow>(w =>
            {
                WireVolumes(w);
                w.saveButton = Button("Save");
                w.playerNameInput = Add<TMP_InputField>("NameInput");
                w.playerNameInputText = Add<TextMeshProUGUI>("NameText");
                // The reset button only needs to exist as an object here.
                w.resetProgressionButton = new GameObject("Reset");
            });
            var menuUI = Add<MenuUI>("MenuUI");
            menuUI.settingsWindow = settings;
            var names = new List<string>();
            var sounds = new List<float>();
            // The listeners receive the name on save and the two volumes; music is discarded in
            // this test.
            settings.SetListeners(names.Add, sounds.Add, v => { });       // as StateMenu does

            // Name Ann and sound 0.5: the slider shows 0.55 and the sound listener gets 0.5 back.
            menuUI.ShowSettings("Ann", false, 0.5f, 1f, Vector3.zero);  // StateMenu.OnSettingsButton
            EngineLoop.RunFrames(20);
            Assert.True(settings.gameObject.activeSelf);
            Assert.True(underlay.gameObject.activeSelf);
            // A screen-type window sets the underlay to black at alpha 0.618.
            Assert.Equal(new Color(0, 0, 0, 0.618f), underlay.GetComponent<Image>().color);
            Assert.Equal("Ann", settings.playerNameInput.text);
            Assert.Equal(0.55f, settings.sliderSound.value, 4);
            // Only the latest value sent to the sound listener is checked.
            Assert.Equal(0.5f, sounds[sounds.Count - 1], 4);

            settings.playerNameInput.text = "Bob";
            settings.saveButton.button.onClick.Invoke();
            settings.playerNameInput.text = "";
            settings.saveButton.button.onClick.Invoke();                // an empty name is not passed on
            Assert.Equal(new[] { "Bob" }, names);

            underlay.GetComponent<Button>().onClick.Invoke();           // no click-outside close
            Assert.True(settings.isVisible);
            settings.closeButton.button.onClick.Invoke();
            EngineLoop.RunFrames(20);
            // Closing the only open window also hides the underlay.
            Assert.False(settings.gameObject.activeSelf);
            Assert.False(underlay.gameObject.activeSelf);
        }

        [Fact]
        public void GameUI_PauseResumeAndQuit_FinishNext_SpawnpointLabel()
        {
            BuildWindowManager();
            var go = new GameObject("GameUI");
            // GameUI is built inactive, and Activate enables it only after the handlers below are
            // attached.
            go.SetActive(false);
            var gameUI = go.AddComponent<GameUI>();
            gameUI.pauseButton = Button("Pause");
            gameUI.respawnButton = Button("Respawn");
            gameUI.pauseScreen = BuildWindow<PauseScreen>(w =>
            {
                WireVolumes(w);
                w.title = Add<TextMeshProUGUI>("Title");
                w.buttonResume = Button("Resume"); w.buttonPrimary = Button("Quit"); w.buttonSecondary = Button("Restart");
            });
            gameUI.finishScreen = BuildWindow<FinishScreen>(w =>
            {
                w.nextButton = Button("Next"); w.backButton = Button("Back");
                w.watchWRButton = Button("Watch"); w.refreshWRButton = Button("Refresh");
            });
            gameUI.labelInGameNotification = Add<TextMeshProUGUI>("Notification");
            var calls = new List<string>();
            gameUI.OnPause += () => calls.Add("pause");
            gameUI.OnResume += () => calls.Add("resume");
            gameUI.OnQuit += () => calls.Add("quit");
            gameUI.OnFinishQuit += () => calls.Add("finishQuit");
            gameUI.Activate();                                          // OnEnable hands the handlers on

            // The pause and finish screens are shown directly, so only the wiring of their buttons
            // to the four events is checked.
            gameUI.pauseButton.button.onClick.Invoke();
            gameUI.pauseScreen.Show();
            gameUI.pauseScreen.buttonResume.button.onClick.Invoke();
            gameUI.pauseScreen.Show();
            gameUI.pauseScreen.buttonPrimary.button.onClick.Invoke();   // quitting does not also resume
            gameUI.finishScreen.Show();
            gameUI.finishScreen.nextButton.button.onClick.Invoke();
            Assert.Equal(new[] { "pause", "resume", "quit", "finishQuit" }, calls);

            gameUI.ShowSpawnpointLabel(3);
            // The checkpoint number is wrapped in a 150% size tag.
            Assert.Equal("<size=150%>Checkpoint 3</size>", gameUI.labelInGameNotification.text);
            Assert.True(gameUI.labelInGameNotification.enabled);
            EngineLoop.RunFrames(40);                                   // the 0.6 s pop ends hidden
            Assert.False(gameUI.labelInGameNotification.enabled);
        }

        [Fact]
        public void UXBuiltDialogOverLockedArena_TopWindowDecidesUnderlay_OutsideClickClosesOnlyTop()
        {
            var underlay = BuildWindowManager();
            Image tint = underlay.GetComponent<Image>();
            // The locked arena window has no close button; buttonOk is its only way out, used at
            // the end.
            var locked = BuildWindow<LockedArenaWindow>(w => { w.buttonOk = Button("Ok"); w.descriptionText = Add<TextMeshProUGUI>("Text"); w.closeButton = null; });
            // For arena 2 and count 15, the count is followed by a size closing tag and the text
            // ends by naming the arena.
            locked.SetDetails(2, 15);
            Assert.Contains("15</size>", locked.descriptionText.text);
            Assert.EndsWith("to unlock Arena 2.", locked.descriptionText.text);
            locked.Show();
            EngineLoop.RunFrames(20);
            Assert.Equal(new Color(0, 0, 0, 0.618f), tint.color);      // a screen dims most
            underlay.GetComponent<Button>().onClick.Invoke();           // and ignores outside clicks
            Assert.True(locked.isVisible);

            // The close button prefab is registered at the path the dialog builder loads, with a
            // Hotspot child for the builder to resize.
            var closePrefab = new GameObject("DialogCloseButton");
            Resources.AddAsset("Prefabs/_Windows/_UX/DialogCloseButton", closePrefab);
            closePrefab.AddComponent<RectTransform>();
            closePrefab.AddComponent<Button>();
            closePrefab.AddComponent<UIButton>();
            new GameObject("Hotspot").AddComponent<RectTransform>().SetParent(closePrefab.transform, false);

            var go = new GameObject("GameObject");                      // as the editor names a new object
            go.AddComponent<RectTransform>();
            go.AddComponent<UIShowHideTransition>();
            var ux = go.AddComponent<UXWindowDialog>();
            ux.title = "Hello";
            // Construct renames the object and sets up a UIWindowDialog as a registered Dialog
            // that closes on outside clicks, holding a copy of the close prefab, as the asserts
            // below check.
            ux.Construct();
            EngineLoop.RunFrame();                                      // its Start refreshes once in play
            UIWindowDialog dialog = ux.uiWindowDialog;

            Assert.Equal("DialogWindow", go.name);
            Assert.Equal(UIWindow.WindowType.Dialog, dialog.type);
            Assert.True(dialog.registeredWindow && dialog.closeWithClickOutside);
            Assert.Equal("CloseButton", dialog.closeButton.name);
            // The close button is the last child, so it is drawn above the other children.
            Assert.Equal(go.transform.childCount - 1, dialog.closeButton.transform.GetSiblingIndex());
            Assert.Equal(new Vector2(120, 120), ((RectTransform)dialog.closeButton.transform.Find("Hotspot")).sizeDelta);
            Assert.Equal("Hello", dialog.titleField.text);
            float title = dialog.titleField.GetPreferredValues().y;
            // Width 480. Height adds 24, the title's preferred height, 20, 400 and 40, and the
            // content starts 24 + title + 20 down.
            Assert.Equal(new Vector2(480, 24 + title + 20 + 400 + 40), dialog.rectTransform.sizeDelta);
            Assert.Equal(new Vector2(0, -24 - title - 20), dialog.content.anchoredPosition);

            // Hidden, then shown again, so it opens on top of the locked window already visible.
            dialog.Hide(true);
            dialog.Show();
            EngineLoop.RunFrames(20);
            // The dialog, now on top, sets a lighter tint of 0.2.
            Assert.Equal(new Color(0, 0, 0, 0.2f), tint.color);
            underlay.GetComponent<Button>().onClick.Invoke();           // closes the top window only
            EngineLoop.RunFrames(20);
            Assert.False(go.activeSelf);
            // With the dialog gone, the locked window is on top again and its 0.618 tint returns.
            Assert.Equal(new Color(0, 0, 0, 0.618f), tint.color);
            locked.buttonOk.button.onClick.Invoke();
            EngineLoop.RunFrames(20);
            Assert.False(locked.gameObject.activeSelf);
            // OK closes the last window, and the underlay is hidden with it.
            Assert.False(underlay.gameObject.activeSelf);
        }

        [Fact]
        public void HelpFromButton_LocksUIWhileAppearing_PagesOnOk_ClosesAfterLastPage()
        {
            BuildWindowManager();
            var okGo = new GameObject("GameObject");
            okGo.AddComponent<RectTransform>();
            var okBuilder = okGo.AddComponent<UXButtonAngledIconText>();
            // Construct builds an angled icon-and-text button, whose uiButton becomes the help
            // window's OK button.
            okBuilder.Construct();                                      // the OK button's UX builder
            EngineLoop.RunFrame();                                      // it refreshes and removes itself
            var ui = Add<UI>("UI");
            ui.eventSystem = Add<UnityEngine.EventSystems.EventSystem>("EventSystem");
            ui.mainUICamera = Add<Camera>("UICamera");
            var helpButton = new GameObject("HelpButton");
            helpButton.AddComponent<RectTransform>();
            helpButton.AddComponent<Button>();
            ui.buttonHelp = helpButton.AddComponent<UIButton>();
            var help = BuildWindow<HelpGameplayWindow>(w =>
            {
                // Two pages, each an image paired with the text at the same index.
                w.ui = ui; w.buttonOk = okBuilder.uiButton; w.afterShowEnableUIDelay = 0.2f;
                w.helpImages = new[] { Add<UIItem>("Page1"), Add<UIItem>("Page2") };
                w.helpTexts = new[] { "Tilt", "Jump" };
                w.helpLabel = Add<TextMeshProUGUI>("HelpLabel");
                w.pageDotsDisplay = Add<PageDotsDisplay>("Dots");
                w.buttonBigInvisible = Button("BigInvisible");
            });
            var menuUI = Add<MenuUI>("MenuUI");
            menuUI.helpGameplayWindow = help;
            var shared = new SharedData();
            // SharedData supplies the mediator with the UI, the menu UI and a mediator manager.
            shared.SetUI(ui); shared.SetMenuUI(menuUI); shared.SetMediatorManager(new MediatorManager());
            bool closed = false;

            // Constructing the mediator shows the help window, and the callback records when it
            // closes.
            new MediatorShowHelp(shared, MediatorShowHelp.ShowSource.ButtonHelp, () => closed = true);  // StateMenu.OnHelpButton
            EngineLoop.RunFrames(5);
            Assert.False(ui.interactable);                              // locked while it appears
            Assert.False(ui.eventSystem.enabled);
            Assert.Equal("Tilt", help.helpLabel.text);
            // On the first of two pages the OK button reads Next.
            Assert.Equal("Next", okBuilder.uiButton.text);
            EngineLoop.RunFrames(30);                                   // 0.15 s show + 0.2 s delay
            Assert.True(ui.interactable);

            // OK moves to page two: label Jump, button text OK, first page image hidden, window
            // still open.
            okBuilder.uiButton.button.onClick.Invoke();
            Assert.Equal("Jump", help.helpLabel.text);
            Assert.Equal("OK", okBuilder.uiButton.text);
            Assert.False(help.helpImages[0].isVisible);
            Assert.True(help.isVisible && !closed);
            help.buttonBigInvisible.button.onClick.Invoke();            // acts as OK on the last page
            Assert.False(help.isVisible);
            // The close callback fires only after the last page is confirmed.
            Assert.True(closed);
        }
    }
}
