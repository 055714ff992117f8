/*
 * Builds one paused DOTween timeline in Awake that animates eight UI Image rings, then hides all
 * of them until Play starts it. Each ring's part of the timeline is placed at fractions of
 * duration: callbacks switch GameObjects on and off or set start values, and DOTween.To tweens
 * drive the private setter methods at the bottom, which write fill, alpha or z-rotation straight
 * onto the Image. The sequence is kept alive after it ends, so Play can rewind and replay it any
 * number of times. Every Image field must be assigned before Awake, because both Awake and the
 * timeline closures dereference them.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CirclesAnimation : MonoBehaviour
{
    [Space(10.0f)]
    public bool doPlay;
    [Space(10.0f)]
    public float duration = 1.0f;

    public Image circleOutterSlim0;
    public Image circleOutterBig;
    public Image circleOutterSlim1;
    public Image circleInnerBig1;
    public Image circleInnerBig2;
    public Image circleInnerBig3;
    public Image circleInnerBig4;
    public Image circleInner; 

    /// <summary>
    /// The single reusable timeline; it is built once and only rewound and replayed afterwards.
    /// </summary>
    private Sequence tween; 

    private void Awake()
    {
        // The sequence is built paused, so hiding the rings afterwards leaves nothing visible
        // until Play is called.
        CreateAnimation();

        circleOutterSlim0.gameObject.SetActive(false);
        circleOutterBig.gameObject.SetActive(false);
        circleOutterSlim1.gameObject.SetActive(false);
        circleInnerBig1.gameObject.SetActive(false);
        circleInnerBig2.gameObject.SetActive(false);
        circleInnerBig3.gameObject.SetActive(false);
        circleInnerBig4.gameObject.SetActive(false);
        circleInner.gameObject.SetActive(false);
    }

    private void CreateAnimation()
    {
        tween = DOTween.Sequence();
        // Without disabling auto-kill the sequence would be destroyed on completion and Play could
        // not rewind it; Pause stops it from starting on its own.
        tween.SetAutoKill(false);
        tween.Pause();

        // The interval fixes the sequence length at duration; every inserted tween ends within it
        // (the latest, the last Slim1 rotation, ends at 0.8 + 0.2 = 1.0 of duration).
        tween.AppendInterval(duration);

        // Slim0 starts flipped vertically, so OuterSlim0Fill gives negative angles while the fill
        // drains from 1 to 0 over the first 35%.
        tween.InsertCallback(duration * 0f, () =>
        {
            circleOutterSlim0.gameObject.SetActive(true);
            circleOutterSlim0.rectTransform.localScale = new Vector3(1, -1, 1);
            OuterSlim0Alpha(1);
        });
        tween.Insert(duration * 0f, DOTween.To(OuterSlim0Fill, 1, 0, duration * 0.35f).SetEase(Ease.Linear));

        // At the halfway point the flip is undone, so the refill from 0 to 1 rotates the ring the
        // other way, ending at +180 degrees.
        tween.InsertCallback(duration * 0.5f, () =>
        {
            circleOutterSlim0.rectTransform.localScale = new Vector3(1, 1, 1);
        });
        tween.Insert(duration * 0.5f, DOTween.To(OuterSlim0Fill, 0, 1, duration * 0.35f).SetEase(Ease.Linear));

        // Slim0 fades out from 85% to 95% and is switched off at 99%.
        tween.Insert(duration * 0.85f, DOTween.To(OuterSlim0Alpha, 1, 0, duration * 0.1f).SetEase(Ease.Linear));

        tween.InsertCallback(duration * 0.99f, () =>
        {
            circleOutterSlim0.gameObject.SetActive(false);
        });

        // OutterBig starts active but transparent, fades to alpha 0.5 from 20% to 40%, then
        // blinks: with duration 1 it goes to 0 at 0.45 s, back to 0.5 at 0.5 s, to 0 at 0.55 s,
        // and is switched off at 0.6 s.
        tween.InsertCallback(duration * 0f, () =>
        {
            circleOutterBig.gameObject.SetActive(true);
            OutterBigAlpha(0);
        });

        tween.Insert(duration * 0.2f, DOTween.To(OutterBigAlpha, 0, 0.5f, duration * 0.2f).SetEase(Ease.Linear));
        tween.InsertCallback(duration * (0.2f + 0.25f), () =>
        {
            OutterBigAlpha(0f);
        });
        tween.InsertCallback(duration * (0.2f + 0.25f + 0.05f), () =>
        {
            OutterBigAlpha(0.5f);
        });
        tween.InsertCallback(duration * (0.2f + 0.25f + 0.05f + 0.05f), () =>
        {
            OutterBigAlpha(0f);
        });

        tween.InsertCallback(duration * 0.6f, () =>
        {
            circleOutterBig.gameObject.SetActive(false);
        });

        // Slim1 appears at 15% and turns in three linear steps; between steps it holds its last
        // angle, for example -540 from 35% to 50% and -720 from 70% to 80%.
        tween.InsertCallback(duration * 0f, () =>
        {
            circleOutterSlim1.gameObject.SetActive(false);
        });
        tween.InsertCallback(duration * (0.15f), () =>
        {
            circleOutterSlim1.gameObject.SetActive(true);
        });
        tween.Insert(duration * 0.15f, DOTween.To(OuterSlim1Rotation, -270, -540, duration * 0.2f).SetEase(Ease.Linear));
        tween.Insert(duration * 0.5f, DOTween.To(OuterSlim1Rotation, -540, -720, duration * 0.2f).SetEase(Ease.Linear));
        tween.Insert(duration * 0.8f, DOTween.To(OuterSlim1Rotation, -720, -810, duration * 0.2f).SetEase(Ease.Linear));

        tween.InsertCallback(duration * 0.99f, () =>
        {
            circleOutterSlim1.gameObject.SetActive(false);
        });

        // Resetting rotation here restores the start angle on each replay, since the later tweens
        // leave it at 40 degrees.
        tween.InsertCallback(duration * 0f, () =>
        {
            circleInnerBig1.gameObject.SetActive(false);
            InnerBig1Rotation(90f);
        });
        tween.InsertCallback(duration * (0.05f), () =>
        {
            circleInnerBig1.gameObject.SetActive(true);
        });
        // The fill grows to 0.2 until 55% while the ring turns from 90 to 70 degrees from 25%,
        // then shrinks to 0 while turning on to 40 degrees by 85%.
        tween.Insert(duration * 0.05f, DOTween.To(InnerBig1Fill, 0, 0.2f, duration * 0.5f).SetEase(Ease.OutSine));
        tween.Insert(duration * 0.25f, DOTween.To(InnerBig1Rotation, 90, 70, duration * 0.3f).SetEase(Ease.OutSine));
        tween.Insert(duration * 0.55f, DOTween.To(InnerBig1Fill, 0.2f, 0f, duration * 0.3f).SetEase(Ease.InQuad));
        tween.Insert(duration * 0.55f, DOTween.To(InnerBig1Rotation, 70, 40, duration * 0.3f).SetEase(Ease.InQuad));
        // Timeline position comes from the time argument, not from call order: these callbacks
        // make InnerBig1 blink off and on every 2% between 10% and 20%, ending visible.
        tween.InsertCallback(duration * (0.1f), () =>
        {
            circleInnerBig1.gameObject.SetActive(false);
        });
        tween.InsertCallback(duration * (0.12f), () =>
        {
            circleInnerBig1.gameObject.SetActive(true);
        });
        tween.InsertCallback(duration * (0.14f), () =>
        {
            circleInnerBig1.gameObject.SetActive(false);
        });
        tween.InsertCallback(duration * (0.16f), () =>
        {
            circleInnerBig1.gameObject.SetActive(true);
        });
        tween.InsertCallback(duration * (0.18f), () =>
        {
            circleInnerBig1.gameObject.SetActive(false);
        });
        tween.InsertCallback(duration * (0.2f), () =>
        {
            circleInnerBig1.gameObject.SetActive(true);
        });
        tween.InsertCallback(duration * (0.85f), () =>
        {
            circleInnerBig1.gameObject.SetActive(false);
        });

        // InnerBig2 is shown from 25% to 55%, easing from 0 to -90 degrees over that span.
        tween.InsertCallback(duration * 0f, () =>
        {
            circleInnerBig2.gameObject.SetActive(false);
            InnerBig2Rotation(0f);
        });

        tween.InsertCallback(duration * (0.25f), () =>
        {
            circleInnerBig2.gameObject.SetActive(true);
        });

        tween.Insert(duration * 0.25f, DOTween.To(InnerBig2Rotation, 0, -90, duration * 0.3f).SetEase(Ease.OutQuad));

        tween.InsertCallback(duration * (0.55f), () =>
        {
            circleInnerBig2.gameObject.SetActive(false);
        });

        // InnerBig3 and InnerBig4 run the same timeline: fill reset to 0.125 at the start, then
        // visible from 55% to 85% while the fill drains to 0.
        tween.InsertCallback(duration * 0f, () =>
        {
            circleInnerBig3.gameObject.SetActive(false);
            InnerBig3Fill(0.125f);
        });
        tween.InsertCallback(duration * (0.55f), () =>
        {
            circleInnerBig3.gameObject.SetActive(true);
        });
        tween.Insert(duration * 0.55f, DOTween.To(InnerBig3Fill, 0.125f, 0f, duration * 0.3f).SetEase(Ease.InSine));

        tween.InsertCallback(duration * (0.85f), () =>
        {
            circleInnerBig3.gameObject.SetActive(false);
        });

        tween.InsertCallback(duration * 0f, () =>
        {
            circleInnerBig4.gameObject.SetActive(false);
            InnerBig4Fill(0.125f);
        });
        tween.InsertCallback(duration * (0.55f), () =>
        {
            circleInnerBig4.gameObject.SetActive(true);
        });
        tween.Insert(duration * 0.55f, DOTween.To(InnerBig4Fill, 0.125f, 0f, duration * 0.3f).SetEase(Ease.InSine));

        tween.InsertCallback(duration * (0.85f), () =>
        {
            circleInnerBig4.gameObject.SetActive(false);
        });

        // Hidden at the start; its rotation tween begins at 5% but the ring only appears at 10%,
        // already partly turned and at alpha 0.4.
        tween.InsertCallback(duration * 0f, () =>
        {
            circleInner.gameObject.SetActive(false);
        });


        tween.InsertCallback(duration * (0.1f), () =>
        {
            circleInner.gameObject.SetActive(true);
            InnerAlpha(0.4f);
        });
        tween.Insert(duration * 0.05f, DOTween.To(InnerRotation, 0, 90, duration * 0.3f).SetEase(Ease.Linear));
        // From 35% to 50% the inner ring blinks off and on every 3%, ending visible.
        tween.InsertCallback(duration * (0.35f), () =>
        {
            circleInner.gameObject.SetActive(false);
        });
        tween.InsertCallback(duration * (0.38f), () =>
        {
            circleInner.gameObject.SetActive(true);
        });
        tween.InsertCallback(duration * (0.41f), () =>
        {
            circleInner.gameObject.SetActive(false);
        });
        tween.InsertCallback(duration * (0.44f), () =>
        {
            circleInner.gameObject.SetActive(true);
        });
        tween.InsertCallback(duration * (0.47f), () =>
        {
            circleInner.gameObject.SetActive(false);
        });
        tween.InsertCallback(duration * (0.5f), () =>
        {
            circleInner.gameObject.SetActive(true);
        });
        // From 50% to 90% it keeps turning from 90 to 270 degrees while fading to transparent,
        // then is switched off at 90%.
        tween.Insert(duration * 0.5f, DOTween.To(InnerRotation, 90, 270, duration * 0.4f).SetEase(Ease.Linear));
        tween.Insert(duration * 0.5f, DOTween.To(InnerAlpha, 0.4f, 0, duration * 0.4f).SetEase(Ease.InSine));

        tween.InsertCallback(duration * 0.9f, () =>
        {
            circleInner.gameObject.SetActive(false);
        });
    }

    public void Play()
    {
        // Calls made while the timeline is running are ignored instead of restarting it; otherwise
        // it restarts from the beginning.
        if (!tween.IsPlaying())
        {
            tween.Rewind();
            tween.Play();
        }
    }



    // Behaviour
    private void OuterSlim0Fill(float value)
    {
        // The sign of the Y scale sets the rotation direction: with scale y = -1 and value 0.5 the
        // ring sits at -90 degrees, with y = 1 and value 1 at +180.
        circleOutterSlim0.fillAmount = value;
        circleOutterSlim0.rectTransform.localRotation = Quaternion.Euler(0f, 0f, circleOutterSlim0.rectTransform.localScale.y * value * 180f);
    }

    private void OuterSlim0Alpha(float value)
    {
        // The alpha setters pass the current color through SetAlpha and assign the result back,
        // since Image.color must be reassigned as a whole.
        circleOutterSlim0.color = circleOutterSlim0.color.SetAlpha(value);
    }

    private void OutterBigAlpha(float value)
    {
        circleOutterBig.color = circleOutterBig.color.SetAlpha(value);
    }

    private void OuterSlim1Rotation(float value)
    {
        // The rotation setters write an absolute z-angle in degrees, so each tween's start value
        // must match where the previous step left the ring.
        circleOutterSlim1.rectTransform.localRotation = Quaternion.Euler(0f, 0f, value);
    }

    private void InnerBig1Fill(float value)
    {
        circleInnerBig1.fillAmount = value;
    }

    private void InnerBig1Rotation(float value)
    {
        circleInnerBig1.rectTransform.localRotation = Quaternion.Euler(0f, 0f, value);
    }

    private void InnerBig2Rotation(float value)
    {
        circleInnerBig2.rectTransform.localRotation = Quaternion.Euler(0f, 0f, value);
    }

    private void InnerBig3Alpha(float value)
    {
        circleInnerBig3.color = circleInnerBig3.color.SetAlpha(value);
    }

    private void InnerBig3Fill(float value)
    {
        circleInnerBig3.fillAmount = value;
    }

    private void InnerBig4Alpha(float value)
    {
        circleInnerBig4.color = circleInnerBig4.color.SetAlpha(value);
    }

    private void InnerBig4Fill(float value)
    {
        circleInnerBig4.fillAmount = value;
    }

    private void InnerRotation(float value)
    {
        circleInner.rectTransform.localRotation = Quaternion.Euler(0f, 0f, value);
    }

    private void InnerAlpha(float value)
    {
        circleInner.color = circleInner.color.SetAlpha(value);
    }
}
