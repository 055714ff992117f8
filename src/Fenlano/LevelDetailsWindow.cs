/*
 * Shows a level's details before play: its name, the stars earned by the stored best time, that
 * time against each star tier, and the world record with its difference. SetDetails must run
 * before the buttons are used, since Next and Watch pass the stored level's ID to their callbacks.
 * Showing and hiding the window also switch the session status between LevelInfo and Map.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Fenlano
{
    public class LevelDetailsWindow : UIWindowScreen
    {
        [Space(10)]
        public TextMeshProUGUI titleField;
        public StarsDisplay starsDisplay;
        public CanvasGroup timeStarsDisplay1, timeStarsDisplay2, timeStarsDisplay3;
        public TextMeshProUGUI timeStarsLabel1, timeDiffStarsLabel1, timeStarsLabel2, timeDiffStarsLabel2, timeStarsLabel3, timeDiffStarsLabel3;
        public TextMeshProUGUI timePlayerField, timeWRField, timeDiffWRField;
        public UIButton refreshWRButton, watchWRButton, backButton, nextButton;

        private LevelDefinition levelDefinition;
        private UserLevelData userLevelData;

        private System.Action<int> OnNext;
        private System.Action OnBack;
        private System.Action OnWRRefresh;
        private System.Action<int> OnWRWatch;

        protected override void Init()
        {
            base.Init();

            nextButton.AddListener(OnButtonNext);
            backButton.AddListener(OnButtonBack);
            watchWRButton.AddListener(OnButtonWRWatch);
            refreshWRButton.AddListener(OnButtonWRRefresh);
        }

        public override void Show(bool instant = false)
        {
            base.Show(instant);
            SessionManager.SetSessionStatus(GameSessionStatus.LevelInfo);
        }

        public override void Hide(bool instant = false)
        {
            base.Hide(instant);
            SessionManager.SetSessionStatus(GameSessionStatus.Map);
        }

        public void SetListeners(System.Action<int> OnNext, System.Action OnBack, System.Action<int> OnWRWatch, System.Action OnWRRefresh)
        {
            this.OnNext = OnNext;
            this.OnBack = OnBack;
            this.OnWRWatch = OnWRWatch;
            this.OnWRRefresh = OnWRRefresh;
        }

        public void SetDetails(UserLevelData userLevelData, LevelDefinition levelDefinition, FastestRace fastestRace)
        {
            this.userLevelData = userLevelData;
            this.levelDefinition = levelDefinition;
            titleField.text = levelDefinition.levelName;
            // Stars and every comparison use the user's stored best time.
            int stars = levelDefinition.GetStarsCountForTime(userLevelData.GetBestTime());
            starsDisplay.SetNumberOfStars(stars);
            int playerTime = userLevelData.GetBestTime();
            SetStarsTime(playerTime);
            timePlayerField.text = GameCommon.FormatGameTime(playerTime, false);
            // Without a record, both record buttons are hidden and the field shows zero; with one,
            // only Watch is shown, and Refresh stays hidden either way.
            if(fastestRace == null)
            {
                timeWRField.text = GameCommon.FormatGameTime(0, false);
                timeDiffWRField.gameObject.SetActive(false);
                watchWRButton.Hide(true);
                refreshWRButton.Hide(true);
            }
            else
            {
                SetTimeWithDiff(timeWRField, timeDiffWRField, fastestRace.gameTime, playerTime);
                watchWRButton.Show(true);
                refreshWRButton.Hide(true);
            }
            Refresh();
        }

        /// <summary>
        /// Reached tiers are dimmed to 0.25 with no difference, and unreached tiers stay at full
        /// alpha and show one. A shown difference always has playerTime above the limit, so it is
        /// always a red plus. A playerTime of 0 or less reaches no tier and shows no differences.
        /// No tier blinks here.
        /// </summary>
        void SetStarsTime(int playerTime)
        {
            int compareTime = levelDefinition.GetTimeForStars(1);
            bool goodTime = playerTime > 0 && playerTime <= compareTime;
            timeStarsDisplay1.alpha = goodTime ? 0.25f : 1.0f;
            SetTimeWithDiff(timeStarsLabel1, timeDiffStarsLabel1, compareTime, playerTime, !goodTime);
            compareTime = levelDefinition.GetTimeForStars(2);
            goodTime = playerTime > 0 && playerTime <= compareTime;
            timeStarsDisplay2.alpha = goodTime ? 0.25f : 1.0f;
            SetTimeWithDiff(timeStarsLabel2, timeDiffStarsLabel2, compareTime, playerTime, !goodTime);
            compareTime = levelDefinition.GetTimeForStars(3);
            goodTime = playerTime > 0 && playerTime <= compareTime;
            timeStarsDisplay3.alpha = goodTime ? 0.25f : 1.0f;
            SetTimeWithDiff(timeStarsLabel3, timeDiffStarsLabel3, compareTime, playerTime, !goodTime);
        }

        /// <summary>
        /// Same rules as the finish screen: a difference only for a positive difTime with showDiff
        /// set, minus and green at or under refTime, plus and red otherwise.
        /// </summary>
        void SetTimeWithDiff(TextMeshProUGUI labelTime, TextMeshProUGUI labelDiff, int refTime, int difTime, bool showDiff = true)
        {
            labelTime.text = GameCommon.FormatGameTime(refTime, false);
            if (difTime > 0 && showDiff)
            {
                labelDiff.gameObject.SetActive(true);
                bool better = difTime <= refTime;
                labelDiff.text = string.Format("{0}{1}", better ? "-" : "+", GameCommon.FormatGameTime(GameCommon.GetGameTimeDifference(refTime, difTime), true));
                labelDiff.color = better ? Color.green : Color.red;
            }
            else
            {
                labelDiff.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides instantly before passing the level ID to the callback, whereas Back uses the
        /// animated hide.
        /// </summary>
        void OnButtonNext()
        {
            Hide(true);
            if (OnNext != null)
            {
                OnNext(levelDefinition.levelID);
            }
        }

        void OnButtonBack()
        {
            Hide();
            if (OnBack != null)
            {
                OnBack();
            }
        }

        /// <summary>
        /// Watching the record leaves the window open.
        /// </summary>
        void OnButtonWRWatch()
        {
            if (OnWRWatch != null)
            {
                OnWRWatch(levelDefinition.levelID);
            }
        }

        void OnButtonWRRefresh()
        {
            if (OnWRRefresh != null)
            {
                OnWRRefresh();
            }
        }
    }
}
