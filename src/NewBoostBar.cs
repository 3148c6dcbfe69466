using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The mirrored boost meter. It has no loop of its own: BoostBar drives every sweep, reset and fade
/// in step with its own, on unscaled time.
/// </summary>
public class NewBoostBar : Singleton<NewBoostBar>
{
    [Header("Internal References")][Space]
    public Image barImage;
    public Slider slider;
    public Slider topMark;
    public Image topMarkImage;

    [Header("Attributes")][Space]
    public float topMarkAdder = 0.0375f;
    Tweener tweenerBar;

    public void Holding (float time)
    {
        Sweep(slider.maxValue, time, Ease.InCubic);
    }

    public void Decreasing (float time)
    {
        Sweep(slider.minValue, time, Ease.OutCubic);
    }

    public void Release ()
    {
        tweenerBar.Kill(false);
        slider.value = slider.minValue;
    }

    public void ResetBar ()
    {
        Release();
        topMark.value = 2.165f;
    }

    public void ChangeDifficulty ()
    {
        topMark.value += topMarkAdder;
    }

    public void Hide (float time)
    {
        barImage.DOFade(0, time).SetUpdate(true);
        topMarkImage.DOFade(0, time).SetUpdate(true);
    }

    public void Show (float time)
    {
        barImage.DOFade(0.5f, time).SetUpdate(true);
        topMarkImage.DOFade(1, time).SetUpdate(true);
    }

    void Sweep (float endValue, float time, Ease ease)
    {
        tweenerBar.Kill(false);
        tweenerBar = slider.DOValue(endValue, time).SetEase(ease).SetUpdate(true);
    }
}
