/*
 * Shows one level button and its animations. SetupForScreenPlacing gives a grey numbered
 * placeholder for layout. SetDetails stores the level, user data, mission and lock state, stops
 * running tweens, then sets the sprite, stars and lock or version label. StartHighlight loops a
 * pulse of the background, and ShowUnlockAnimation shrinks it, swaps to the final look while it is
 * invisible, and grows it back. Stopping either tween resets the scale, so an interrupted tween
 * leaves no partial size.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class LevelSelector : MonoBehaviour
{
    public enum EnvironmentState
    {
        locked,
        unlocked,
        justUnlocked
    }
    public delegate void Select(int levelID);
    /// <summary>
    /// Raised by OnHotspot with this selector's level ID; Map subscribes in AddSelectorListeners.
    /// </summary>
    public event Select OnSelect;

    [SerializeField]
    int levelID = 0;

    [Space(10)]
    public Sprite spriteGrey;
    public Sprite spriteDarkBlue;
    public Sprite spriteBlue;
    public Sprite spriteGreen;

    [Space(10)]
    public Image backgroundImage;
    public TextMeshProUGUI levelNumberField;
    public Image lockImage;

    public Image labelBg;
    public TextMeshProUGUI labelText;

    public StarsDisplay starsDisplay;

    public Button hotspotButton;

    private ScrollRect scrollRect;
    private RectTransform _rectTransform;
    /// <summary>
    /// Looked up on first access and cached.
    /// </summary>
    public RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
                _rectTransform = GetComponent<RectTransform>();

            return _rectTransform;
        }
    }
    private Sequence tweenHighlight;
    private Sequence tweenUnlock;

    private Fenlano.LevelDefinition levelDefinition;
    private Fenlano.UserLevelData userLevelData;
    private Fenlano.MissionTypes mission;
    /// <summary>
    /// Stored by SetDetails and read again when the unlock animation rebuilds the look.
    /// </summary>
    private EnvironmentState environmentState;

    Vector3[] worldCornersOfScrollRect;

    void OnDisable()
    {
        StopAnimations();
    }

    public void SetLevelID(int levelID)
    {
        this.levelID = levelID;
    }

    public int GetLevelID()
    {
        return levelID;
    }

    public void SetupForScreenPlacing(int levelID)
    {
        gameObject.name = "Level " + levelID;
        // show elements
        levelNumberField.gameObject.SetActive(true);
        levelNumberField.text = levelID.ToString();

        backgroundImage.gameObject.SetActive(true);
        backgroundImage.sprite = spriteGrey;

        lockImage.gameObject.SetActive(false);
        labelBg.gameObject.SetActive(false);
        labelText.gameObject.SetActive(false);

        // Button and stars stay hidden during placement; SetDetails shows the button.
        hotspotButton.gameObject.SetActive(false);
        starsDisplay.gameObject.SetActive(false);
    }

    public void SetDetails(Fenlano.LevelDefinition levelDefinition, Fenlano.UserLevelData userLevelData, Fenlano.MissionTypes mission, EnvironmentState environmentState)
    {
        this.levelDefinition = levelDefinition;
        this.userLevelData = userLevelData;
        this.mission = mission;
        this.environmentState = environmentState;

        // Both tweens stop first, so their scale reset happens before the new look is applied.
        StopAnimations();

        SetBackgroundAndButton();
        SetStars();
        SetMission();
    }

    #region startup graphics

    private void SetBackgroundAndButton()
    {

        // show elements
        hotspotButton.gameObject.SetActive(true);

        levelNumberField.text = levelDefinition.levelID.ToString();
        levelNumberField.gameObject.SetActive(true);

        backgroundImage.gameObject.SetActive(true);

        // Locked gives grey; unlocked but never played gives dark blue; played gives green at 3
        // stars for the best time, otherwise blue.
        if (environmentState != EnvironmentState.locked)
        {
            if (userLevelData == null)
            {
                backgroundImage.sprite = spriteDarkBlue;
            }
            else
            {
                int starCount = levelDefinition.GetStarsCountForTime(userLevelData.GetBestTime());
                if (starCount == 3)
                {
                    backgroundImage.sprite = spriteGreen;
                }
                else
                {
                    backgroundImage.sprite = spriteBlue;
                }
            }
        }
        else
        {
            backgroundImage.sprite = spriteGrey;
        }
    }

    private void SetStars()
    {
        // Stars appear only when user data exists.
        if (userLevelData != null)
        {
            starsDisplay.gameObject.SetActive(true);
            starsDisplay.SetNumberOfStars(levelDefinition.GetStarsCountForTime(userLevelData.GetBestTime()));
        }
        else
        {
            starsDisplay.gameObject.SetActive(false);
        }
    }

    private void SetMission()
    {
        // Hide Locked sign, version check sign & mission label
        lockImage.gameObject.SetActive(false);
        labelBg.gameObject.SetActive(false);
        labelText.gameObject.SetActive(false);

        // Show ifApplicable
        if (environmentState != EnvironmentState.locked)
        {

            // Reached only for unlocked or just-unlocked levels; a locked level shows neither lock
            // nor label, only the grey sprite.
            if (userLevelData == null)
            {
                // If never been played show LOCK
                lockImage.gameObject.SetActive(true);
            }
            else
            {
                if (userLevelData.levelVersion != levelDefinition.levelVersion)
                {
                    // if played version different -> show mission label
                    labelBg.gameObject.SetActive(true);
                    labelText.gameObject.SetActive(true);
                }
            }
        }
    }
    #endregion

    #region user interaction

    void OnHotspot()
    {
        if (OnSelect != null)
        {
            // Sends the ID that SetLevelID assigned during placement.
            OnSelect(levelID);
        }
    }
    #endregion
    #region animations

    void StopAnimations()
    {
        StopTweenUnlock();
        StopHighlight();
    }
    #endregion

    #region highlighting animations

    public void StartHighlight()
    {
        // Each 1.3 s loop holds normal scale for 0.8 s, jumps to 1.25 and eases back to 1 over 0.5
        // s. A count of -1 loops until StopHighlight kills it.
        tweenHighlight = DOTween.Sequence();

        tweenHighlight.SetLoops(-1, LoopType.Restart);
        tweenHighlight.AppendCallback(() => { SetHighlightTransition(0); });
        tweenHighlight.AppendInterval(0.8f);
        tweenHighlight.AppendCallback(() => { SetHighlightTransition(1); });
        tweenHighlight.Append(DOTween.To(SetHighlightTransition, 1, 0, 0.5f).SetEase(Ease.OutCubic));

        tweenHighlight.Play();
    }

    void StopHighlight()
    {
        if (tweenHighlight != null)
        {
            // Kill(false) stops without jumping to the end state, hence the manual reset.
            tweenHighlight.Kill(false);
            tweenHighlight = null;
            // force correct scale in case animation was interrupted
            SetHighlightTransition(0);
        }
    }

    void SetHighlightTransition(float value)
    {
        // Only x and y grow: 0 gives scale 1, 0.5 gives 1.125, and 1 gives 1.25.
        backgroundImage.rectTransform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.25f, 1.25f, 1f), value);
    }
    #endregion

    #region unlocking animation

    public void ShowUnlockAnimation(float delay = 0f)
    {
        // Shows the pre-unlock look first, so the change is visible when the real look is applied
        // mid-animation.
        BeforeUnlock();

        tweenUnlock = DOTween.Sequence();

        tweenUnlock.AppendInterval(delay);

        // Shrinks to zero in 0.2 s. The callback applies the final sprite, stars and lock while
        // the background is invisible, then it grows back over 0.5 s with an OutBack overshoot.
        // Total length is delay + 0.7 s.
        tweenUnlock.Append(DOTween.To(SetUnlockTransition, 1, 0, 0.2f).SetEase(Ease.InSine));
        tweenUnlock.AppendCallback(() =>
        {
            SetBackgroundAndButton();
            SetMission();
            SetStars();
        });
        tweenUnlock.Append(DOTween.To(SetUnlockTransition, 0, 1, 0.5f).SetEase(Ease.OutBack));
        tweenUnlock.Play();
    }

    void StopTweenUnlock()
    {
        if (tweenUnlock != null)
        {
            tweenUnlock.Kill(false);
            tweenUnlock = null;
            // Full size again, so an interrupted unlock cannot leave the background shrunk or
            // hidden.
            SetUnlockTransition(1);
        }
    }

    void SetUnlockTransition(float value)
    {
        // Uniform scale including z; 0 collapses the background completely.
        backgroundImage.rectTransform.localScale = Vector3.one * value;
    }

    void BeforeUnlock()
    {
        // A justUnlocked level starts from the grey look without a lock; any other state starts
        // dark blue with the lock shown.
        if (environmentState == EnvironmentState.justUnlocked)
        {
            backgroundImage.sprite = spriteGrey;
            starsDisplay.gameObject.SetActive(false);
            lockImage.gameObject.SetActive(false);
        }
        else
        {
            backgroundImage.sprite = spriteDarkBlue;
            starsDisplay.gameObject.SetActive(false);
            lockImage.gameObject.SetActive(true);
        }
    }

    #endregion
    #region auxilliar

    // world space verification for call to toggle visibility
    void CheckIfIsVisible()
    {
        // Hides the background, number and lock while the selector lies fully outside the scroll
        // area.
        bool visibility = IsItemVisible(rectTransform);
        backgroundImage.gameObject.SetActive(visibility);
        levelNumberField.gameObject.SetActive(visibility);
        lockImage.gameObject.SetActive(visibility);
    }

    
    public bool IsItemVisible(RectTransform item)
    {
        // Axis-aligned overlap test on corners 0 (bottom-left) and 2 (top-right); touching edges
        // count as visible. worldCornersOfScrollRect must hold the scroll area's world corners.
        Vector3[] itemCorners = new Vector3[4];
        item.GetWorldCorners(itemCorners);

        if (itemCorners[0].x > worldCornersOfScrollRect[2].x)
            return false;

        if (itemCorners[2].x < worldCornersOfScrollRect[0].x)
            return false;

        if (itemCorners[0].y > worldCornersOfScrollRect[2].y)
            return false;

        if (itemCorners[2].y < worldCornersOfScrollRect[0].y)
            return false;

        return true;
    }

    private Vector3[] GetWorldCorners(RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        return corners;
    }

    #endregion
}
