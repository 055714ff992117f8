/*
 * Turns Unity's touch list into per-finger events and a two-finger gesture stream. TouchInfo
 * snapshots a finger id, position and phase together with the frame it was made in. Each frame,
 * TouchInput checks every touch for end, begin and drag, then runs the two-finger state machine.
 * Begin records in infoForMouseDownDictionary let an end decide whether it was a tap.
 * trackedTouch0, trackedTouch1 and doubleTouchTracked hold the followed pair between frames.
 * Touches in the Ended or Canceled phase count as absent in every two-finger lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CaltaLia
{
    /// <summary>
    /// Touch index, position and phase, stamped with the frame it was recorded in
    /// </summary>
    public class TouchInfo
    {
        public TouchInfo(int index, Vector2 position, TouchPhase phase)
        {
            this.index = index;
            this.position = position;
            this.phase = phase;
            // The frame is read from Time.frameCount at construction, not passed in, so a
            // TouchInfo always carries the frame it was built in.
            this.frame = Time.frameCount;
        }

        public int index { get; private set; }
        public Vector2 position { get; private set; }
        public TouchPhase phase { get; private set; }
        public int frame { get; private set; }

        public override string ToString()
        {
            return string.Format("index:{0} position:{1} frameCount:{2}", index, position, frame);
        }
    }

    //// This class tracks touch input events: <see id="MouseInput"/>
    public class TouchInput : MonoBehaviour
    {

        #region protected vars

        /// <summary>
        /// A touch tap must end within 10 frames of its begin record. Beginning at frame 50 and
        /// ending at 60 still taps, but ending at 61 does not.
        /// </summary>
        protected int tapMaxFrameDuration = 10;

        /// <summary>
        /// Keyed by finger id. An entry is written on Began and removed only by an Ended touch, and
        /// a later Began with the same id overwrites it.
        /// </summary>
        protected Dictionary<int, InputInfo> infoForMouseDownDictionary = new Dictionary<int, InputInfo>();
        #endregion

        #region Handler delegates and related events

        public delegate void TouchBeginHandler(TouchInfo touch);
        /// <summary>/// Fires when any finger triggers touch begin action/// </summary>
        public event TouchBeginHandler OnTouchBegin;

        public delegate void TouchDragHandler(TouchInfo touch);
        /// <summary>/// Fires when any finger triggers touch drag action/// </summary>
        public event TouchDragHandler OnTouchDrag;

        public delegate void TouchEndHandler(TouchInfo touch);
        /// <summary>/// Fires when any finger triggers touch end action/// </summary>
        public event TouchEndHandler OnTouchEnd;

        public delegate void DoubleTouchBeginHandler(TouchInfo touch0, TouchInfo touch1);
        /// <summary>/// Fires when two fingers start touching/// </summary>
        public event DoubleTouchBeginHandler OnDoubleTouchBegin;

        public delegate void DoubleTouchDragHandler(TouchInfo touch0, TouchInfo touch1);
        /// <summary>/// Fires while both tracked fingers keep touching/// </summary>
        public event DoubleTouchDragHandler OnDoubleTouchDrag;

        public delegate void DoubleTouchEndHandler(TouchInfo remainingTouch);
        /// <summary>/// Fires when one of the tracked fingers is lifted/// </summary>
        public event DoubleTouchEndHandler OnDoubleTouchEnd;

        public delegate void TouchTapHandler(TouchInfo touch);
        /// <summary>/// Fires when a finger taps/// </summary>
        public event TouchTapHandler OnTouchTap;

        #endregion


        #region private vars
        /// <summary>
        /// Copies of the pair's touches from the frame the gesture began. Later frames use only
        /// their fingerId and look up fresh positions by it.
        /// </summary>
        private Touch trackedTouch0;
        private Touch trackedTouch1;
        /// <summary>
        /// True from double touch begin until double touch end. It chooses whether
        /// VerifyDoubleTouch starts, continues or ends the gesture.
        /// </summary>
        private bool doubleTouchTracked = false;
        #endregion

        void Update()
        {

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                // A touch has one phase per frame, so at most one of end, begin and drag fires for
                // it. A Canceled touch fires none of them.
                VerifyTouchEnd(touch);
                VerifyTouchBegin(touch);
                VerifyTouchDrag(touch);
            }
            // Runs after the per-finger loop, so within a frame listeners receive single-finger
            // events before the two-finger ones.
            VerifyDoubleTouch();
        }

        #region Function methods
        TouchInfo GetTouchInfo(Touch touch)
        {
            return new TouchInfo(touch.fingerId, touch.position, touch.phase);
        }

        /// <summary>
        /// Checks that trackedTouches are still in "GetActiveTouches"
        /// if one goes missing the doublte touch ends
        /// </summary>
        bool VerifyIfTrackedTouchesAreStillPresent()
        {
            bool touch0Present = false;
            bool touch1Present = false;

            int touchCount = Input.touchCount;

            for (int i = 0; i < touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                // Ended and Canceled touches are excluded, so a tracked finger counts as gone in
                // the same frame it lifts.
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                {
                    if (touch.fingerId == trackedTouch0.fingerId)
                        touch0Present = true;
                    if (touch.fingerId == trackedTouch1.fingerId)
                        touch1Present = true;
                }
            }

            // Both ids must be found. If either is missing, VerifyDoubleTouch ends the gesture.
            return touch0Present && touch1Present;
        }

        /// <summary>
        /// Returns the active touch at position skipCount among active touches, in Input order. For
        /// example, skipCount 1 skips the first active touch and returns the second.
        /// </summary>
        Touch GetActiveTouch(int skipCount)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
                {
                    if (skipCount == 0)
                        return touch;
                    else
                        skipCount--;
                }
            }
            // With too few active touches it logs and returns a default Touch. VerifyDoubleTouch
            // checks GetActiveTouches().Length first, so its two calls find real touches.
            Debug.Log("WARNING!  Something went wrong when checking touches!");
            return new Touch();
        }

        Touch[] GetActiveTouches()
        {
            // Active touches are packed from index 0 and the array is cut to their count, so no
            // default Touch (finger id 0) stands in for a lifted finger.
            Touch[] touches = new Touch[20];
            int touchIndex = 0;

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
                {
                    touches[touchIndex] = touch;
                    touchIndex++;
                }
            }

            System.Array.Resize(ref touches, touchIndex);
            return touches;
        }

        Touch GetTouchForFingerID(int fingerID)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                // VerifyDoubleTouch calls this only after VerifyIfTrackedTouchesAreStillPresent
                // has found both ids active in the same frame.
                if (touch.fingerId == fingerID && touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
                {
                    return touch;
                }
            }
            Debug.Log("WARNING!  Something went wrong when checking touches!");
            return new Touch();
        }

        void VerifyDoubleTouch()
        {

            // touchCount also includes Ended and Canceled touches. The active count and presence
            // check below decide what actually happens.
            if (Input.touchCount >= 2)
            {

                if (!doubleTouchTracked)
                {
                    // For example, one finger resting and one lifting this frame gives touchCount
                    // 2 but only one active touch, so no gesture starts.
                    if (GetActiveTouches().Length < 2)
                        return;

                    Touch touch0 = GetActiveTouch(0);
                    Touch touch1 = GetActiveTouch(1);


                    FireDoubleTouchBegin(GetTouchInfo(touch0),
                                         GetTouchInfo(touch1));
                    // Begin is fired before the pair is stored. Only the finger ids of the stored
                    // copies matter afterwards.
                    SetTrackedTouches(touch0,
                                      touch1);

                    doubleTouchTracked = true;
                }
                else
                {
                    //check that both tracked fingers are still touching
                    bool trackedTouchesAreStillPresent = VerifyIfTrackedTouchesAreStillPresent();

                    if (!trackedTouchesAreStillPresent)
                    {
                        // Reports the tracked finger that is still active, or null when both have
                        // gone. When tracking ids 3 and 5, lifting 5 reports finger 3.
                        FireDoubleTouchEnd(GetStillPresentTouch(trackedTouch0.fingerId,
                                                                trackedTouch1.fingerId,
                                                                GetActiveTouches()));
                        doubleTouchTracked = false;
                    }
                    else
                    {

                        // Positions are read fresh by finger id each frame, so a third finger
                        // touching down does not change which pair is reported.
                        FireDoubleTouchDrag(GetTouchInfo(GetTouchForFingerID(trackedTouch0.fingerId)),
                                            GetTouchInfo(GetTouchForFingerID(trackedTouch1.fingerId)));
                    }
                }
            }

            else if (doubleTouchTracked)
            {
                // With fewer than two touches listed, at most one active touch remains, so
                // GetStillPresentTouch has at most one candidate to report.
                FireDoubleTouchEnd(GetStillPresentTouch(trackedTouch0.fingerId, trackedTouch1.fingerId, GetActiveTouches()));
                doubleTouchTracked = false;
            }
        }

        /// <summary>
        /// This takes the array of active touches along with a fingerID that should correspond
        /// to one of those touches, and returns it.  This is slightly convoluted because of the way
        /// Unity handles multitouch and was done in the interest of abstracting out the low level input
        /// for the implementing code.
        /// </summary>
        TouchInfo GetStillPresentTouch(int fingerID0, int fingerID1, Touch[] activeTouches)
        {

            TouchInfo touchInfo = null;

            // Returns on the first active touch matching either id, with its current position and
            // phase.
            for (int i = 0; i < activeTouches.Length; i++)
            {
                //fingers still touching
                if (activeTouches[i].fingerId == fingerID0 || activeTouches[i].fingerId == fingerID1)
                {
                    touchInfo = GetTouchInfo(activeTouches[i]);

                    return touchInfo;
                }
            }

            // Stays null when neither id is active, and DoubleTouchEnd listeners then receive
            // null.
            return touchInfo;
        }

        void SetTrackedTouches(Touch touch0, Touch touch1)
        {
            trackedTouch0 = touch0;
            trackedTouch1 = touch1;
        }

        void VerifyTouchEnd(Touch touch)
        {


            // Only Ended is handled, so a Canceled touch fires neither tap nor end.
            if (touch.phase == TouchPhase.Ended)
            {
                InputInfo info;
                if (infoForMouseDownDictionary.TryGetValue(touch.fingerId, out info))
                {
                    int frameInitial = info.frame;
                    int frameDuration = Time.frameCount - frameInitial;

                    // The tap radius is the touch's reported radius plus twice its variance. A
                    // radius of 20 with variance 5 allows 30 pixels, compared as squared distance
                    // 900. If both values are zero, any movement cancels the tap.
                    if (tapMaxFrameDuration >= frameDuration && FingerRemainedStationary(info.position, touch, touch.radius + 2 * touch.radiusVariance))
                    {
                        TouchInfo tapInfo = new TouchInfo(touch.fingerId,
                                                          touch.position,
                                                          touch.phase);
                        FireTouchTap(tapInfo);
                    }
                    infoForMouseDownDictionary.Remove(touch.fingerId);
                }

                // End fires after any tap, and also when no begin was recorded for this finger.
                TouchInfo upInfo = new TouchInfo(touch.fingerId,
                                                 touch.position,
                                                 touch.phase);
                FireTouchEnd(upInfo);
            }
        }


        void VerifyTouchBegin(Touch touch)
        {

            if (touch.phase == TouchPhase.Began)
            {
                InputInfo info = new InputInfo(
                    touch.fingerId,
                    touch.position
                );
                infoForMouseDownDictionary[touch.fingerId] = info;

                TouchInfo touchInfo = new TouchInfo(touch.fingerId,
                                                    touch.position,
                                                    touch.phase);

                FireTouchBegin(touchInfo);
            }
        }

        void VerifyTouchDrag(Touch touch)
        {
            // Stationary counts as drag, so a resting finger fires a drag every frame with an
            // unchanged position.
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                TouchInfo touchInfo = new TouchInfo(touch.fingerId,
                                                    touch.position,
                                                    touch.phase);
                FireTouchDrag(touchInfo);
            }
        }
        #endregion

        bool FingerRemainedStationary(Vector2 initialPosition, Touch touch, float radius)
        {
            // Total drift from the position stored at Began.
            bool positionRemains = (touch.position - initialPosition).sqrMagnitude <= radius * radius;
            // The last frame's movement must also be strictly under the limit, while total drift
            // may equal it. A finger that returns to its start with a fast final flick is not a
            // tap.
            bool stabilFinger = touch.deltaPosition.sqrMagnitude < radius * radius;
            return positionRemains && stabilFinger;
        }

        void FireTouchBegin(TouchInfo touch)
        {
            if (OnTouchBegin != null)
            {
                OnTouchBegin(touch);
            }
        }

        void FireTouchDrag(TouchInfo touch)
        {
            if (OnTouchDrag != null)
            {
                OnTouchDrag(touch);
            }
        }

        void FireTouchEnd(TouchInfo touch)
        {
            if (OnTouchEnd != null)
            {
                OnTouchEnd(touch);
            }
        }

        void FireTouchTap(TouchInfo touch)
        {
            if (OnTouchTap != null)
            {
                OnTouchTap(touch);
            }
        }

        void FireDoubleTouchBegin(TouchInfo touch0, TouchInfo touch1)
        {
            if (OnDoubleTouchBegin != null)
            {
                OnDoubleTouchBegin(touch0, touch1);
            }
        }
        void FireDoubleTouchDrag(TouchInfo touch0, TouchInfo touch1)
        {
            if (OnDoubleTouchDrag != null)
            {
                OnDoubleTouchDrag(touch0, touch1);
            }
        }

        void FireDoubleTouchEnd(TouchInfo remainingTouch)
        {
            if (OnDoubleTouchEnd != null)
            {
                OnDoubleTouchEnd(remainingTouch);
            }
        }
    } // class
} // namespace
