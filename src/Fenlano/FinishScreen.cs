/*
 * Shows the result of a finished run: level name, earned stars, the run time against each star
 * tier, the player's best time from before the run, and the world record. A blinking banner
 * appears when the run beats or ties the record, or sets a new best on a level that already had
 * three stars. SetDetails fills everything from a RunFinishInfo and an optional FastestRace, while
 * the caller supplies button callbacks through SetListeners. The blink coroutines started during
 * SetDetails run until Hide stops them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;

namespace Fenlano
{
    public class FinishScreen : UIWindowScreen
    {
        [Space(10)]
        public TextMeshProUGUI titleField;
        public StarsDisplay starsDisplay;
        public CanvasGroup timeStarsDisplay1, timeStarsDisplay2, timeStarsDisplay3;
        public TextMeshProUGUI timeStarsLabel1, timeDiffStarsLabel1, timeStarsLabel2, timeDiffStarsLabel2, timeStarsLabel3, timeDiffStarsLabel3;
        public TextMeshProUGUI timePlayerField, timeBestField, timeDiffBestField, timeWRField, timeDiffWRField;
        public TextMeshProUGUI newRecordLabel;
        public UIButton refreshWRButton, watchWRButton, backButton, nextButton;

        /// <summary>
        /// Callbacks set through SetListeners; any may be null, and the button handlers skip null
        /// ones.
        /// </summary>
        private System.Action OnNext;
        private System.Action OnBack;
        private System.Action OnWRRefresh;
        private System.Action OnWRWatch;

        private RunFinishInfo finishInfo;

        /// <summary>
        /// Handles of running blink coroutines so Hide can stop them; each field keeps only the
        /// last one started.
        /// </summary>
        private Coroutine blinkNewRecordCoroutine;
        private Coroutine blinkTimeDiffCoroutine;

        protected override void Init()
        {
            base.Init();

            closeWithClickOutside = false;
            nextButton.AddListener(OnButtonNext);
            backButton.AddListener(OnButtonBack);
            watchWRButton.AddListener(OnButtonWRWatch);
            refreshWRButton.AddListener(OnButtonWRRefresh);
        }

        public override void Hide(bool instant = false)
        {
            // The blink loops never end on their own, so they are stopped here before the base
            // hide.
            if (blinkNewRecordCoroutine != null)
            {
                StopCoroutine(blinkNewRecordCoroutine);
                blinkNewRecordCoroutine = null;
            }

            if (blinkTimeDiffCoroutine != null)
            {
                StopCoroutine(blinkTimeDiffCoroutine);
                blinkTimeDiffCoroutine = null;
            }

            base.Hide(instant);
        }

        public void ResetListeners()
        {
            // After clearing, button presses still hide the screen but call nothing until
            // SetListeners runs again.
            OnNext = null;
            OnBack = null;
            OnWRWatch = null;
            OnWRRefresh = null;
        }

        public void SetListeners(System.Action OnNext, System.Action OnBack, System.Action OnWRWatch, System.Action OnWRRefresh)
        {
            this.OnNext = OnNext;
            this.OnBack = OnBack;
            this.OnWRWatch = OnWRWatch;
            this.OnWRRefresh = OnWRRefresh;
        }

        public void SetDetails(RunFinishInfo finishInfo, FastestRace fastestRace)
        {
            this.finishInfo = finishInfo;
            titleField.text = finishInfo.levelDefinition.levelName;
            // Star count comes from the run's own time.
            int stars = finishInfo.levelDefinition.GetStarsCountForTime(finishInfo.time);
            starsDisplay.SetNumberOfStars(stars);
            SetStarsTime();
            timePlayerField.text = GameCommon.FormatGameTime(finishInfo.time, false);
            // The best time is taken from the data captured at run start, so the comparison is
            // against the best before this run; a value of 0 or less counts as no best yet and
            // shows zero with no difference.
            int bestTime = finishInfo.userLevelDataAtRunStart.GetBestTime();
            if (bestTime > 0)
            {
                SetTimeWithDiff(timeBestField, timeDiffBestField, finishInfo.userLevelDataAtRunStart.GetBestTime(), finishInfo.time);
            }
            else
            {
                timeBestField.text = GameCommon.FormatGameTime(0, false);
                timeDiffBestField.gameObject.SetActive(false);
            }
            // Without a world record the field shows zero and the difference is hidden.
            if (fastestRace == null)
            {
                timeWRField.text = GameCommon.FormatGameTime(0, false);
                timeDiffWRField.gameObject.SetActive(false);
            }
            else
            {
                SetTimeWithDiff(timeWRField, timeDiffWRField, fastestRace.gameTime, finishInfo.time);
            }

            //NEW WR OR NEW BEST
            if(fastestRace != null && finishInfo.time <= fastestRace.gameTime)
            {
                newRecordLabel.gameObject.SetActive(true);
                newRecordLabel.text = "New World Record!";
                blinkNewRecordCoroutine = StartCoroutine(BlinkNewRecord());
            }
            else if(finishInfo.IsNewBestTime() && finishInfo.GetNumberOfStarsAtRunStart() == 3)
            {
                newRecordLabel.gameObject.SetActive(true);
                newRecordLabel.text = "New Record!";
                blinkNewRecordCoroutine = StartCoroutine(BlinkNewRecord());
            }
            else
            {
                newRecordLabel.gameObject.SetActive(false);
            }

            Refresh();
        }

        /// <summary>
        /// For each tier, goodTime means the run time is positive and within that tier's limit.
        /// Reached tiers other than the earned one are dimmed to 0.25 with no difference; the
        /// earned tier and unreached tiers stay at full alpha and show a difference, and the earned
        /// tier's difference blinks. Example with limits 90/70/40, time 50 and stars reported as 2:
        /// tier 1 is dimmed, tier 2 shows a blinking green minus, and tier 3 shows a red plus.
        /// </summary>
        void SetStarsTime()
        {
            int time = finishInfo.time;
            int stars = finishInfo.levelDefinition.GetStarsCountForTime(finishInfo.time);
            int compareTime = finishInfo.levelDefinition.GetTimeForStars(1);
            bool goodTime = time > 0 && time <= compareTime;
            timeStarsDisplay1.alpha = goodTime && stars != 1 ? 0.25f : 1.0f;
            SetTimeWithDiff(timeStarsLabel1, timeDiffStarsLabel1, compareTime, time, !goodTime || stars == 1);
            if (stars == 1 && goodTime)
            {
                // Only the tier equal to stars can start a blink, so one call starts at most one
                // diff blink.
                blinkTimeDiffCoroutine = StartCoroutine(BlinkDiffTime(timeDiffStarsLabel1.gameObject));
            }
            compareTime = finishInfo.levelDefinition.GetTimeForStars(2);
            goodTime = time > 0 && time <= compareTime;
            timeStarsDisplay2.alpha = goodTime && stars != 2 ? 0.25f : 1.0f;
            SetTimeWithDiff(timeStarsLabel2, timeDiffStarsLabel2, compareTime, time, !goodTime || stars == 2);
            if (stars == 2 && goodTime)
            {
                blinkTimeDiffCoroutine = StartCoroutine(BlinkDiffTime(timeDiffStarsLabel2.gameObject));
            }
            compareTime = finishInfo.levelDefinition.GetTimeForStars(3);
            goodTime = time > 0 && time <= compareTime;
            timeStarsDisplay3.alpha = goodTime && stars != 3 ? 0.25f : 1.0f;
            SetTimeWithDiff(timeStarsLabel3, timeDiffStarsLabel3, compareTime, time, !goodTime || stars == 3);
            if (stars == 3 && goodTime)
            {
                blinkTimeDiffCoroutine = StartCoroutine(BlinkDiffTime(timeDiffStarsLabel3.gameObject));
            }
        }

        /// <summary>
        /// Shows refTime in labelTime; the difference appears only when difTime is positive and
        /// showDiff is set. A difTime at or under refTime counts as better and gets a minus sign in
        /// green, otherwise a plus in red, with the magnitude from GetGameTimeDifference(refTime,
        /// difTime) formatted with the true flag.
        /// </summary>
        void SetTimeWithDiff(TextMeshProUGUI labelTime, TextMeshProUGUI labelDiff, int refTime, int difTime, bool showDiff = true)
        {
            labelTime.text = GameCommon.FormatGameTime(refTime, false);
            if(difTime > 0 && showDiff)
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

        void OnButtonNext()
        {
            // Next and Back both hide the screen before calling back.
            Hide();
            if (OnNext != null)
            {
                OnNext();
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
        /// The world-record buttons leave the screen open.
        /// </summary>
        void OnButtonWRWatch()
        {
            if (OnWRWatch != null)
            {
                OnWRWatch();
            }
        }

        void OnButtonWRRefresh()
        {
            if (OnWRRefresh != null)
            {
                OnWRRefresh();
            }
        }

        /// <summary>
        /// Toggles the label off and on every third of a second, one full blink about every 0.67 s,
        /// until Hide stops the coroutine.
        /// </summary>
        IEnumerator BlinkNewRecord()
        {
            while(true)
            {
                yield return new WaitForSeconds(0.33333f);
                newRecordLabel.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.33333f);
                newRecordLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Same blink cycle as BlinkNewRecord, applied to the given diff label object.
        /// </summary>
        IEnumerator BlinkDiffTime(GameObject go)
        {
            while (true)
            {
                yield return new WaitForSeconds(0.33333f);
                go.SetActive(false);
                yield return new WaitForSeconds(0.33333f);
                go.SetActive(true);
            }
        }
    }
}
