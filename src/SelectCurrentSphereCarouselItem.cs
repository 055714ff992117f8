/*
 * A carousel entry that shows a sphere's picture, its title and a description that depends on its
 * state. SetDetails sets visibility, fonts, icon and layout for the available, locked or denied
 * state. ShowUnlockAnimation fades and scales away the lock, pops the sphere back in full color
 * and raises the UI sphere-unlocked event. The running sequence is killed when the item is
 * disabled.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectCurrentSphereCarouselItem : CarouselItem
{
    public TextMeshProUGUI titleLabel;
    public Image sphereImage;
    public TextMeshProUGUI descriptionLabel;
    public Image descriptionIcon;
    public UIAngledImage descriptionBg;
    [Space(5)]
    public Sprite spriteLocked;
    public Sprite spriteDenied;

    public TMP_FontAsset fontLocked;
    public TMP_FontAsset fontDenied;

    private Sequence unlockSequence;

    public enum States
    {
        available,
        locked,
        denied
    }

    private void OnDisable()
    {
        if (unlockSequence != null)
        {
            unlockSequence.Kill();
            unlockSequence = null;
        }
    }

    public void SetDetails(Sprite spriteSphere, string title, string description, States state)
    {
        // Names the GameObject after the title, so items can be told apart in the hierarchy.
        name = "Item " + title;
        titleLabel.text = title;

        sphereImage.sprite = spriteSphere;
        // Locked spheres get a fixed tint; every other state shows the sprite untinted.
        sphereImage.color = state == States.locked ? ColorUtils.FromHex("3C3C3CA0") : Color.white;

        // Available items hide the label and icon; the background shows only for denied items.
        descriptionLabel.gameObject.SetActive(state != States.available);
        descriptionIcon.gameObject.SetActive(state != States.available);
        descriptionBg.gameObject.SetActive(state == States.denied);

        switch (state)
        {
            case States.available:
                descriptionIcon.sprite = null;
                break;
            case States.locked:
                descriptionLabel.text = description;
                descriptionLabel.font = fontLocked;
                descriptionLabel.fontSize = 30;
                descriptionIcon.sprite = spriteLocked;
                descriptionIcon.color = ColorUtils.FromHex("DEDEDEFF");
                descriptionIcon.rectTransform.anchoredPosition = new Vector2(0, 54);
                descriptionIcon.rectTransform.sizeDelta = new Vector2(80, 80);
                break;
            case States.denied:
                descriptionLabel.text = description;
                descriptionLabel.font = fontDenied;
                descriptionLabel.fontSize = 26;
                descriptionIcon.sprite = spriteDenied;
                descriptionIcon.color = Color.white;
                descriptionIcon.rectTransform.anchoredPosition = new Vector2(0, 60);
                descriptionIcon.rectTransform.sizeDelta = new Vector2(100, 100);
                break;

        }
    }

    public void ShowUnlockAnimation()
    {
        unlockSequence = DOTween.Sequence();

        // Timeline: from 0 to 0.3 s the icon and label fade out while the icon grows to 4×; from
        // 0.3 to 0.45 s the sphere shrinks to 0; then its color resets and the event fires; from
        // 0.45 to 0.6 s it scales back to 1 with an OutBack overshoot.
        unlockSequence.Append(descriptionIcon.DOFade(0, 0.3f).SetEase(Ease.InSine));
        unlockSequence.Insert(0, descriptionIcon.transform.DOScale(4, 0.3f).SetEase(Ease.InSine));

        unlockSequence.Insert(0, descriptionLabel.DOFade(0, 0.3f).SetEase(Ease.InSine));
        unlockSequence.Insert(0.3f, sphereImage.rectTransform.DOScale(0, 0.15f).SetEase(Ease.InSine));

        unlockSequence.AppendCallback(() =>
        {
            sphereImage.color = Color.white;
            Fenlano.UIPublicEvents.FireUISphereUnlocked();
        });

        unlockSequence.Append(sphereImage.rectTransform.DOScale(1, 0.15f).SetEase(Ease.OutBack));


        unlockSequence.Play();
    }
}
