/*
 * Extends the stored time with three displays: a formatted time label, a star count chosen by
 * which threshold in timeIntervals the time is still under, and red or green checkpoint markers. A
 * sequence of four shrink-and-grow pulses is never played through but jumped to a position set by
 * how close the time is to the next threshold, so the current star pulses only in its last
 * seconds. SetupCheckpointsDisplay has to run before SetRunCheckpointsState, which indexes the
 * array it creates.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
    public class GameStatsDisplay : GameTimeDisplay
    {
        public TextMeshProUGUI timeField;
        public StarsDisplay starDisplay;
        public GameObject collectCheckpoints;

        Image[] checkpointsImages;

        Star currentStar;
        Sequence starSequence;

        protected override void Init()
        {
            base.Init();

            InitStarSequence();
        }
        void InitStarSequence()
        {
            // Settings
            int Ntimes = 4;
            float min = 0.2f; // minesize for star
            float t1 = 0.3f;
            Ease e1 = Ease.InQuad;
            float t2 = 0.5f;
            Ease e2 = Ease.OutSine;

            // Four pulses of t1 + t2 = 0.8 s each make a 3.2 s sequence; each pulse takes the
            // transition from 1 down to min and back.
            starSequence = DOTween.Sequence();
            // Need a Sequence that never stop until killed (will never be killed in this application)
            starSequence.SetAutoKill(false);
            starSequence.SetLoops(0);

            for (int n = 0; n < Ntimes; ++n)
            {
                starSequence.Append(DOTween.To(SetCurrentStarTransition, 1f, min, t1).SetEase(e1));
                starSequence.Append(DOTween.To(SetCurrentStarTransition, min, 1f, t2).SetEase(e2));
            }
        }

        public void SetupCheckpointsDisplay(bool[] checkpointsState)
        {
            int nCheckpoints = checkpointsState.Length;
            collectCheckpoints.SetActive(nCheckpoints > 0);

            // Setup display of the number of checkpoints
            checkpointsImages = new Image[nCheckpoints];
            // Child i of collectCheckpoints becomes marker i and must carry an Image; children
            // beyond the checkpoint count are hidden.
            for (int i = 0; i < collectCheckpoints.transform.childCount; ++i)
            {
                Transform child = collectCheckpoints.transform.GetChild(i);
                if (i < nCheckpoints)
                {
                    child.gameObject.SetActive(true);
                    checkpointsImages[i] = child.gameObject.GetComponent<Image>();
                    checkpointsImages[i].color = Color.red;
                }
                else child.gameObject.SetActive(false);
            }
        }

        public override void SetTime(int time)
        {
            base.SetTime(time);

            UpdateTimeField();
            UpdateStars();
        }

        public void SetRunCheckpointsState(bool[] checkpointsState)
        {
            for (int i = 0; i < checkpointsState.Length; ++i)
            {
                // A true entry turns its marker green, a false one red; the array must be no
                // longer than the one given to SetupCheckpointsDisplay.
                checkpointsImages[i].color = checkpointsState[i] ? Color.green : Color.red;
            }
        }

        void UpdateTimeField()
        {
            timeField.text = GameCommon.FormatGameTime(time, true, 80);
        }

        void UpdateStars()
        {
            // time is an int, so this branch covers zero and negative times.
            if (time < 0.0001)
            {
                // Draw all stars when no time (for wipe animations)
                starDisplay.SetNumberOfStars(timeIntervals.Length);
            }
            else
            {
                int nIntervals = timeIntervals.Length;

                // Find the lowest interval the time fits in
                int n = -1;
                float maxTime = float.MaxValue;
                for (int i = 0; i < nIntervals; ++i)
                {
                    if (time < timeIntervals[i])
                    {
                        n = nIntervals - i;
                        maxTime = timeIntervals[i];
                        break;
                    }
                }

                // Set stars
                if (n > 0)
                {
                    starDisplay.SetNumberOfStars(n);
                    currentStar = starDisplay.GetStar(n);

                    // Time is in milliseconds here: with time 58500 and maxTime 60000 the sequence
                    // goes to 3.2 - 1.5 = 1.7 s, so the pulses fill the last 3.2 s before the
                    // threshold.
                    starSequence.Goto(starSequence.Duration(false) - (maxTime - time) / 1000f, false);
                }
                else
                {
                    // A time at or past the last threshold leaves n at -1 and shows no stars.
                    starDisplay.SetNumberOfStars(0);
                }
            }
        }

        void SetCurrentStarTransition(float value)
        {
            // currentStar stays null until UpdateStars finds a star, so early tween updates do
            // nothing.
            if (currentStar != null) currentStar.SetHiddenAmount(1 - value);
        }
    }
}
