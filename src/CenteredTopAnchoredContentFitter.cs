/*
 * Resizes its own RectTransform to wrap a set of child rects hung from a horizontally centered top
 * anchor. The width is the widest active child plus padding on both sides, and the height is the
 * lowest active child bottom plus bottom padding. Refresh computes the size at once and can also
 * repeat itself on a number of following frames through a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaLia;
using System.Collections;

[ExecuteInEditMode]
public class CenteredTopAnchoredContentFitter : MonoBehaviour
{
    // Modifier for the very specific horizontally-centered-top-anchor layout

    public RectTransform[] content;
    public float paddingLeftRight;
    public float paddingBottom;

    RectTransform _rectTransform;

    public RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    public void Refresh(int multipleFrames = 0)
    {
        float width = 0;
        float height = 0;
        float contentBottom = 0;
        // Inactive children are skipped, so with none active the size is just the padding.
        for (int i = 0; i < content.Length; i++)
        {
            if (content[i].gameObject.activeInHierarchy)
            {
                // Depth of the child's bottom edge below the top anchor, where pivot.y weighs how
                // much of the height lies below the anchored point. For example,
                // anchoredPosition.y = -20, pivot.y = 1 and height 50 give 20 + 50 = 70.
                contentBottom = -content[i].anchoredPosition.y + content[i].pivot.y * content[i].sizeDelta.y;
                if (contentBottom > height)
                {
                    height = contentBottom;
                }
                if (content[i].sizeDelta.x > width)
                {
                    width = content[i].sizeDelta.x;
                }
            }
        }
        rectTransform.sizeDelta = new Vector2(width + 2 * paddingLeftRight, height + paddingBottom);

        if (multipleFrames > 0)
        {
            // Stops any earlier refresh coroutine so repeated calls do not stack; this stops every
            // coroutine on this component.
            StopAllCoroutines();
            StartCoroutine(RefreshCo(multipleFrames));
        }
    }

    IEnumerator RefreshCo(int framesCount)
    {
        int frame = 0;
        while (frame < framesCount)
        {
            yield return null;
            // Calls Refresh with the default 0, so the coroutine never restarts itself.
            Refresh();
            frame++;
        }
    }
}
