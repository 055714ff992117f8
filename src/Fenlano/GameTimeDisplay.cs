/*
 * Holds the current time and the threshold array for subclasses; both setters only store their
 * value, and subclasses override them to refresh their display.
 */
using UnityEngine;

namespace Fenlano
{
    public class GameTimeDisplay : UIItem
    {
        protected int time;
        protected int[] timeIntervals;

        protected override void Init()
        {
            base.Init();
        }

        public virtual void SetTime(int time)
        {
            this.time = time;
        }

        public virtual void SetTimeIntervals(int[] timeIntervals)
        {
            this.timeIntervals = timeIntervals;
        }
    }
}
