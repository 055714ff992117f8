/*
 * Tweens transitionValue between 0 (hidden) and 1 (shown) with DOTween, passing every step to
 * SetTransitionValue, which subclasses override to fade, scale or move. Show and Hide each kill
 * any running tween and start a new one from the current value, so reversing midway continues from
 * the present state. Start events fire when a tween begins, after showDelay for Show, and finish
 * events fire only when it completes.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Show/Hide transition used by windows
/// </summary>
public class UIShowHideTransition : MonoBehaviour 
{
    // ---------------------------------------------------
    // properties

    private RectTransform _rectTransform;

    public float showDuration = 0.1f;
    public Ease showEase = Ease.Linear;
    public float showDelay = 0f;
    public float hideDuration = 0.1f;
    public Ease hideEase = Ease.Linear;
	/// <summary>
	/// Starts at 1, so the object counts as shown until a transition moves it.
	/// </summary>
	[HideInInspector]public float transitionValue = 1f;

    public event System.Action OnShowStarted;
    public event System.Action OnShowFinished;
    public event System.Action OnHideStarted;
    public event System.Action OnHideFinished;

    private Tweener tween;

    // ---------------------------------------------------
    // properties

    public RectTransform rectTransform
    {
        get
        {
            if(_rectTransform == null)
            {
                _rectTransform = this.GetComponent<RectTransform>();
            }

            return _rectTransform;
        }
    }

    // ----------------------------------------------
    // functions

    public virtual void Show()
    {
        StopTween();

        // At 0 the GameObject is inactive, so nudging the value above 0 turns it on before the
        // tween, including during showDelay.
        if(transitionValue < 0.0001f)
        {
            SetTransitionValue(0.0001f);
        }

        // The time scales with the remaining distance: from 0.5 with showDuration 0.1, the show
        // takes 0.05 s.
        float duration = (1f - transitionValue) * showDuration;

        tween = DOTween.To(SetTransitionValue, transitionValue, 1f, duration).SetEase(showEase).SetDelay(showDelay)
        .OnStart(StartedShow)
        .OnComplete(FinishedShow);
    }

    public virtual void Hide()
    {
        StopTween();

        // From 0.4 with hideDuration 0.1, the hide takes 0.04 s.
        float duration = transitionValue * hideDuration;

        tween = DOTween.To(SetTransitionValue, transitionValue, 0f, duration).SetEase(hideEase)
        .OnStart(StartedHide)
        .OnComplete(FinishedHide);
    }

    void StopTween()
    {
        if(tween != null)
        {
            // Killing without completing means an interrupted tween raises no finish event.
            tween.Kill(false);
            tween = null;
        }
    }

    public virtual void SetTransitionValue(float value)
    {   
        // The GameObject is active for any value above 0 and turned off at 0, so a finished Hide
        // deactivates it.
        this.gameObject.SetActive(value > 0f);
        transitionValue = value;
    }

    void StartedShow()
    {
        if(OnShowStarted != null)
        {
            OnShowStarted();
        }
    }

    void FinishedShow()
    {
        if(OnShowFinished != null)
        {
            OnShowFinished();
        }
    }

    void StartedHide()
    {
        if(OnHideStarted != null)
        {
            OnHideStarted();
        }
    }

    void FinishedHide()
    {
        if(OnHideFinished != null)
        {
            OnHideFinished();
        }
    }
}
