/*
 * A window for choosing which owned sphere to use on a level. SetDetails builds one carousel item
 * per progression slot and marks each one available, locked (not owned, or just unlocked) or
 * denied (its minimum arena is above the level's), then centres the carousel. When the sphere was
 * just unlocked, it plays a timed scroll-and-reveal sequence instead. Carousel index changes
 * update the stat sliders and page dots. Select or a sphere click reports the user's slot index
 * through the callback given to SetListeners, then hides the window. The handlers read fields that
 * SetDetails stores, so it must run before any input is handled.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
    public class SelectCurrentSphereWindow : UIWindowScreen
    {
        /// <summary>
        /// Set through SetListeners and only called when non-null.
        /// </summary>
        private Action<int> OnSphereSelected;
        private Action OnBack;

        public TextMeshProUGUI titleField;
        public StarsDisplay starsDisplay;
        /// <summary>
        /// Indexed in parallel with spheresProgresssion and spheresMinArenaAccess; a null entry
        /// means the user does not own that slot's sphere.
        /// </summary>
        private List<FenlanoSphereData> userSpheres;
        private FenlanoSphereData[] spheresProgresssion;
        private int currentSphereIndex;
        private int[] spheresMinArenaAccess;
        private LevelDefinition levelDefinition;

        [Space(5)]
        public Carousel carousel;
        public Sprite[] spritesFenlanoSphereModels;
        [Space(5)]
        public UIButton backButton;
        public UIButtonAngled selectButton;
        public Slider sliderTopSpeed;
        public Slider sliderHandling;
        public PageDotsDisplay pageDots;
        public Overlay overlay;

        private Sequence unlockSequence;


        protected override void Init()
        {
            base.Init();

            // Subscribed once in Init, not per show.
            if (shTransition != null)
            {
                shTransition.OnShowFinished += OnShowFinished;
            }
        }

        public override void Show(bool instant = false)
        {
            base.Show(instant);
            // Activating the object triggers OnEnable, which hooks up the button and carousel
            // listeners.
            gameObject.SetActive(true);

            SessionManager.SetSessionStatus(GameSessionStatus.SelectSphere);
        }

        public override void Hide(bool instant = false)
        {
            // Killing the unlock sequence stops its remaining callbacks from scrolling the
            // carousel or hiding the overlay after the window closes.
            if (unlockSequence != null)
            {
                unlockSequence.Kill();
                unlockSequence = null;
            }

            base.Hide(instant);

            SessionManager.SetSessionStatus(GameSessionStatus.Map);
        }

        private void OnEnable()
        {
            // Hooked in OnEnable and removed in OnDisable, so each handler is registered once per
            // activation.
            selectButton.AddListener(OnSelectPressed);
            backButton.AddListener(OnBackPressed);
            carousel.OnIndexSet += OnIndexSetHandler;
            carousel.OnTargetClick += OnSphereClick;
            OnWindowClose += OnQuit;
        }

        private void OnDisable()
        {
            selectButton.RemoveListener(OnSelectPressed);
            backButton.RemoveListener(OnBackPressed);
            carousel.OnIndexSet -= OnIndexSetHandler;
            carousel.OnTargetClick -= OnSphereClick;
            OnWindowClose -= OnQuit;
        }

        private void OnIndexSetHandler(int index)
        {
            FenlanoSphereData sphere = spheresProgresssion[index];
            // Maps a 0..1 stat onto 0.07..1, so even a zero stat shows a sliver; topSpeed 0.5
            // gives 0.07 + 0.5 × 0.93 = 0.535.
            sliderTopSpeed.value = Mathf.Lerp(0.07f, 1, sphere.topSpeed);
            sliderHandling.value = Mathf.Lerp(0.07f, 1, sphere.handling);

            pageDots.SetPageIndex(index);
        }

        private void OnSphereClick()
        {
            FenlanoSphereData sphere = spheresProgresssion[carousel.GetIndex()];

            // Slots whose model is none ignore clicks.
            if (sphere.model == FenlanoSphereModels.none)
            {
                return;
            }

            OnSelectPressed();
        }

        private void OnSelectPressed()
        {
            // Looks up the shown slot's model among the owned spheres; the result is -1 when it is
            // not owned or not allowed in this arena.
            int sphereIndex = GetValidUserSphereIndexForSelection(spheresProgresssion[carousel.GetIndex()].model);

            if (sphereIndex >= 0)
            {
                if (OnSphereSelected != null)
                {
                    OnSphereSelected(sphereIndex);
                }

                Hide();
            }
            else
            {
                // Scans from the last slot down for the highest-index owned sphere allowed here,
                // defaulting to 0. Example: owned slots 0, 1 and 3, slot 3 needs arena 4, and the
                // level's environment is 2, so the carousel moves to slot 1.
                int spheToCenter = 0;
                for (int i = userSpheres.Count - 1; i >= 0; i--)
                {
                    FenlanoSphereData sphe = userSpheres[i];

                    if (sphe != null && spheresMinArenaAccess[i] <= levelDefinition.environment)
                    {
                        spheToCenter = i;
                        break;
                    }
                }

                carousel.SetIndex(spheToCenter, false);
            }
        }

        private void OnBackPressed()
        {
            // The window hides instantly, before OnBack runs.
            Hide(true);

            if (OnBack != null)
            {
                OnBack();
            }
        }

        private void OnQuit()
        {

        }

        public void SetListeners(Action<int> OnSphereSelected, Action OnBack)
        {
            this.OnSphereSelected = OnSphereSelected;
            this.OnBack = OnBack;
        }

        public void SetDetails(List<FenlanoSphereData> userSpheres, int currentSphereIndex, int beforeUnlockSelectedSphereIndex, FenlanoSphereData[] spheresProgresssion, int[] spheresUnlockLevels, int[] spheresMinArenaAccess, UserLevelData userLevelData, LevelDefinition levelDefinition)
        {
            titleField.text = levelDefinition.levelName;
            int starsCount = levelDefinition.GetStarsCountForTime(userLevelData.GetBestTime());
            starsDisplay.SetNumberOfStars(starsCount);
            // A sphere counts as just unlocked when the current index is above 0, differs from the
            // index selected before the unlock, and is allowed in this arena. Example: current 2,
            // before 1, minimum arena 1 ≤ environment 3 gives true. Slot 0 never qualifies.
            bool isJustUnlock = currentSphereIndex > 0 && currentSphereIndex != beforeUnlockSelectedSphereIndex && spheresMinArenaAccess[currentSphereIndex] <= levelDefinition.environment;


            List<CarouselItem> items = new List<CarouselItem>();

            // Every branch of the loop below assigns this before it is used.
            SelectCurrentSphereCarouselItem.States itemState = SelectCurrentSphereCarouselItem.States.available;
            for (int i = 0; i < userSpheres.Count; i++)
            {
                string stateString;
                if (userSpheres[i] != null)
                {
                    // The just-unlocked sphere is first drawn as locked, so ShowUnlockAnimation
                    // can reveal it.
                    if (isJustUnlock && i == currentSphereIndex)
                    {
                        itemState = SelectCurrentSphereCarouselItem.States.locked;
                        stateString = string.Format("unlocks at\n<size=150%><b>Level {0}</b></size>", spheresUnlockLevels[i]);
                    }
                    else
                    {
                        // Denied when the slot's minimum arena is above the level's environment;
                        // the label then names the arena needed.
                        bool isEnvironmentOk = spheresMinArenaAccess[i] <= levelDefinition.environment;

                        itemState = isEnvironmentOk ? SelectCurrentSphereCarouselItem.States.available : SelectCurrentSphereCarouselItem.States.denied;
                        stateString = isEnvironmentOk ? string.Empty : string.Format("<size=150%><b>Arena {0}</b></size>\nand up!", spheresMinArenaAccess[i]);
                    }
                }
                else
                {
                    // Unowned slots show the level that unlocks them.
                    itemState = SelectCurrentSphereCarouselItem.States.locked;
                    stateString = string.Format("unlocks at\n<size=150%><b>Level {0}</b></size>", spheresUnlockLevels[i]);
                }

                // The model enum value is cast to an index into spritesFenlanoSphereModels, so the
                // sprite array must follow the enum order.
                items.Add(CreateCarouselItem(spritesFenlanoSphereModels[(int)spheresProgresssion[i].model], FenlanoSphereDetails.GetName(spheresProgresssion[i].model), stateString, itemState));
            }

            carousel.SetItems(items);

            // When the current sphere cannot enter this arena, the code falls back to the
            // highest-index owned sphere that can; if there is none, the index stays unchanged.
            if (spheresMinArenaAccess[currentSphereIndex] > levelDefinition.environment)
            {
                for (int i = userSpheres.Count - 1; i >= 0; i--)
                {
                    FenlanoSphereData sphe = userSpheres[i];
                    if (sphe != null && spheresMinArenaAccess[i] <= levelDefinition.environment)
                    {
                        currentSphereIndex = i;
                        break;
                    }
                }
            }

            // OnIndexSetHandler, OnSelectPressed and the unlock sequence all read these stored
            // values.
            this.userSpheres = userSpheres;
            this.spheresProgresssion = spheresProgresssion;
            this.currentSphereIndex = currentSphereIndex;
            this.spheresMinArenaAccess = spheresMinArenaAccess;
            this.levelDefinition = levelDefinition;

            if (isJustUnlock)
            {
                // Starts on the previously selected sphere; the unlock sequence then scrolls to
                // the new one.
                carousel.SetIndex(beforeUnlockSelectedSphereIndex, true);
                //unlock sequence
                ShowUnlockAnimation();
            }
            else
            {
                carousel.SetIndex(currentSphereIndex, true);
            }
        }

        private CarouselItem CreateCarouselItem(Sprite sprite, string title, string description, SelectCurrentSphereCarouselItem.States state)
        {
            SelectCurrentSphereCarouselItem item = ResourceHandler.LoadSelectCurrentSphereCarouselItem();
            item.SetDetails(sprite, title, description, state);

            return item;
        }

        private int GetValidUserSphereIndexForSelection(FenlanoSphereModels model)
        {
            // The first match wins, and the result is the sphere's own slotIndex, not the loop
            // index.
            for (int i = 0; i < userSpheres.Count; i++)
            {
                FenlanoSphereData sphe = userSpheres[i];
                if (sphe != null && sphe.model == model && spheresMinArenaAccess[i] <= levelDefinition.environment)
                {
                    return sphe.slotIndex;
                }
            }

            return -1;
        }

        private void OnShowFinished()
        {

        }

        private void ShowUnlockAnimation()
        {
            // The overlay is shown with zero alpha for the length of the sequence and hidden in
            // its last step.
            overlay.SetColor(new Color(0, 0, 0, 0));
            overlay.Show(null);

            // Timeline: wait 0.4 s, scroll to the new sphere, wait 0.75 s, play the item's unlock
            // animation, wait 0.5 s, hide the overlay, about 1.65 s in all.
            unlockSequence = DOTween.Sequence();

            unlockSequence.AppendInterval(0.4f);

            unlockSequence.AppendCallback(() =>
            {
                carousel.SetIndex(currentSphereIndex, false);
            });

            unlockSequence.AppendInterval(0.75f);

            unlockSequence.AppendCallback(() =>
            {
                // The cast holds because SetDetails fills the carousel only with items from
                // CreateCarouselItem.
                var item = (SelectCurrentSphereCarouselItem)carousel.GetItem(currentSphereIndex);

                item.ShowUnlockAnimation();
            });

            unlockSequence.AppendInterval(0.5f);

            unlockSequence.AppendCallback(() =>
            {
                overlay.Hide();
            });

            unlockSequence.Play();
        }
    }
}
