/*
 * Drives a horizontal ScrollRect. It can jump or ease the content so that a given child sits
 * centered, or is just brought into view, and it can report whether a child overlaps the viewport.
 * It also raises events as the content starts and stops moving. ScrollToChild only stores a
 * target; LateUpdate does the easing each frame and compares the content position with the last
 * recorded one to fire OnScrollingStarted and OnArrived. The drag handlers share the
 * isUserDragging and isAutoScrolling flags with LateUpdate, so a user drag cancels any easing and
 * holds back OnArrived until the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CaltaLia
{
    public class ScrollRectController : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public delegate void ScrollRectEventHandler();
        /// <summary>
        /// OnScrollingStarted and OnArrived are raised from LateUpdate, but OnScrollingFinished
        /// only from OnEndDrag, so it fires at drag release even if the content is still moving.
        /// </summary>
        public event ScrollRectEventHandler OnScrollingStarted, OnArrived, OnScrollingFinished;

        //DINAMICALLY SET BY RECTTRANSFORM COMPONENT - DONT SET IN INSPECTOR
        [HideInInspector]
        public RectTransform rectTransform;
        //READ ONLY VARIABLE > SET WHEN USER/SCRIPT ARE MOVING THE CONTENT
        public bool isContentMoved = false;

        public ScrollRect scrollRect;

        /// <summary>
        /// Last content localPosition recorded by LateUpdate; it is updated only on frames where
        /// the content moved.
        /// </summary>
        private Vector3 previousContentPosition = Vector3.zero;
        /// <summary>
        /// Viewport world corners cached by GetCorners on first use and reused until GetCorners is
        /// called with recalculate set.
        /// </summary>
        private Vector3[] worldCorners;

        /// <summary>
        /// Easing rate per second; multiplied by Time.deltaTime it gives the fraction of the
        /// remaining gap closed each frame, e.g. 6 × 1/60 s = 0.1 at 60 fps.
        /// </summary>
        private float lerpFactor = 6.0f;
        /// <summary>
        /// Normalized horizontal target (0..1) written by ScrollToChild.
        /// </summary>
        private float autoScrollingTargetPosition = 0f;

        private bool isAutoScrolling = false;
        private bool wasScrolling = false;
        private bool isUserDragging = false;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // Makes the attached Image fully transparent while keeping the component on the
            // object.
            GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            // Starts the content at its left end.
            scrollRect.horizontalNormalizedPosition = 0f;
        }

        void Start()
        {
            // Removes the content's Image and CanvasRenderer so the content object itself draws
            // nothing.
            Destroy(scrollRect.content.GetComponent<Image>());
            Destroy(scrollRect.content.GetComponent<CanvasRenderer>());
        }

        void LateUpdate()
        {
            // Auto Scrolling
            if (isAutoScrolling)
            {
                // Lerp with a frame-scaled factor eases out: each frame moves a fixed fraction of
                // the remaining distance, so it slows near the target and never lands exactly,
                // hence the threshold checks below.
                scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, autoScrollingTargetPosition, lerpFactor * Time.deltaTime);
                if (Mathf.Abs(scrollRect.horizontalNormalizedPosition - autoScrollingTargetPosition) < 0.001f) // If position is close enough to target position, and further content movement is limited
                {
                    // Both conditions must hold: the normalized value within 0.001 of the target,
                    // and the content less than one local unit from its last recorded position, so
                    // easing keeps running while steps still move the content visibly.
                    if (Mathf.Abs(scrollRect.content.localPosition.x - previousContentPosition.x) < 1.0f)
                    {
                        isAutoScrolling = false;
                    }
                }
            }


            // Fire Start-Finish Scrolling Events
            isContentMoved = previousContentPosition != scrollRect.content.localPosition;

            // The whole vector is compared, so any axis counts; wasScrolling makes
            // OnScrollingStarted fire only on the first moving frame after a rest.
            if (isContentMoved)
            {
                if (!wasScrolling)
                {
                    FireOnScrollingStartedEvent();
                }
                wasScrolling = true;

                previousContentPosition = scrollRect.content.localPosition;
            }
            else
            {
                // Arrival is reported on the first still frame after movement, but not while a
                // drag is held without moving; in that case it fires once the drag has ended and
                // the content is still.
                if (wasScrolling && !isUserDragging)
                {
                    wasScrolling = false;
                    FireOnArrivedEvent();
                }
            }


        }

        //IMMEDIATELY SETS SCROLL TO THE CHILD
        public void SetToChild(RectTransform childRect, bool closestVisible = false)
        {
            // Cancels easing first so LateUpdate does not pull the content back toward an older
            // target.
            isAutoScrolling = false;
            ScrollHorizontalTo(GetScrollPositionForChild(childRect, closestVisible));
        }

        //AUTOMATICALLY ANIMATES TO THE CHILD
        public void ScrollToChild(RectTransform childRect, bool closestVisible = false)
        {
            // Only records the target; the motion happens in LateUpdate.
            autoScrollingTargetPosition = GetScrollPositionForChild(childRect, closestVisible);
            isAutoScrolling = true;
        }

        //GET SCROLLRECT VIEWPORT CENTER TO A CHILD RECT POINTS DISTANCE IN HORIZONTAL AXIS
        public float GetDistanceFromCenter(RectTransform childRect)
        {
            // The child's world position is converted into this rect's local space, so the
            // distance is measured from this rect's pivot, which is its center only when the pivot
            // is (0.5, 0.5).
            return Mathf.Abs(rectTransform.InverseTransformPoint(childRect.position).x);
        }

        //RETURNS IF OBJECT IS VISIBLE IN SCROLLRECT VIEWPORT IN HORIZONTAL AXIS
        public bool IsItemVisible(RectTransform item)
        {
            // Corner arrays follow GetWorldCorners order, with index 0 bottom-left and index 2
            // top-right; any horizontal overlap counts as visible, and so do edges that only
            // touch. The viewport corners come from the cache.
            Vector3[] viewportCorners = GetCorners();
            Vector3[] itemCorners = new Vector3[4];
            item.GetWorldCorners(itemCorners);

            if (itemCorners[0].x > viewportCorners[2].x)
            {
                return false;
            }
            else if (itemCorners[2].x < viewportCorners[0].x)
            {
                return false;
            }

            return true;
        }


        public void FireOnScrollingStartedEvent()
        {
            if (OnScrollingStarted != null)
            {
                OnScrollingStarted();
            }
        }

        public void FireOnArrivedEvent()
        {
            if (OnArrived != null)
            {
                OnArrived();
            }
        }

        public void FireOnScrollingFinishedEvent()
        {
            if (OnScrollingFinished != null)
            {
                OnScrollingFinished();
            }
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            isUserDragging = true;
            // A user drag cancels easing so the two do not fight over the position.
            isAutoScrolling = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isUserDragging = false;
            FireOnScrollingFinishedEvent();
        }



        Vector3[] GetCorners(bool recalculate = false)
        {
            if(recalculate || worldCorners == null)
            {
                worldCorners = new Vector3[4];
                rectTransform.GetWorldCorners(worldCorners);
            }
            return worldCorners;
        }

        void ScrollHorizontalTo(float to)
        {
            scrollRect.horizontalNormalizedPosition = to;
        }

        float GetScrollPositionForChild(RectTransform childRect, bool closestVisible = false)
        {
            // Content x scale converts content-local widths and positions into the viewport's
            // units.
            float scaleFactor = scrollRect.content.transform.localScale.x;

            Vector3[] viewportCorners = new Vector3[4];
            rectTransform.GetLocalCorners(viewportCorners);
            float viewportWidth = viewportCorners[2].x - viewportCorners[0].x;

            Vector3[] contentCorners = new Vector3[4];
            scrollRect.content.GetLocalCorners(contentCorners);
            float contentWidth = contentCorners[2].x - contentCorners[0].x;

            Vector3[] childCorners = new Vector3[4];
            childRect.GetLocalCorners(childCorners);
            float childWidth = childCorners[2].x - childCorners[0].x;


            // Shifts the pivot-based position to the child's horizontal center, e.g. width 100,
            // pivot x 0 and localPosition.x 300 give 350; the formulas treat this as measured from
            // the content's left edge.
            float childLocalPositionX = childRect.localPosition.x + childWidth * (0.5f - childRect.pivot.x);
            // Puts the child's center at the viewport's center over a scrollable range of content
            // width minus viewport width; with scale 1, viewport 400 and content 1400 this gives
            // (350 − 200) / 1000 = 0.15.
            float scrollPercentage = ((childLocalPositionX * scaleFactor) - viewportWidth / 2f) / (contentWidth * scaleFactor - viewportWidth);

            if (closestVisible)
            {
                // Reduces to (childCenter·scale + childWidth·scale/2 − viewportWidth) / range,
                // which aligns the child's right edge with the viewport's right edge; in the
                // example (350 + 50 − 400) / 1000 = 0.
                scrollPercentage = ((childLocalPositionX * scaleFactor + childWidth * scaleFactor / 2f - viewportWidth / 2f) / (contentWidth * scaleFactor - viewportWidth)) - (viewportWidth / 2f / (contentWidth * scaleFactor - viewportWidth));
            }

            // Children near either end give values outside 0..1, which are clamped to the ends of
            // the scroll range.
            scrollPercentage = Mathf.Clamp(scrollPercentage, 0f, 1f);

            return scrollPercentage;
        }
    }
}
