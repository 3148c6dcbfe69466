using UnityEngine;
using TMPro;
using DG.Tweening;
using I2.Loc;

/// <summary>
/// Shows the rating of each bounce and boost, and the boost combo, fading them in and out on
/// unscaled time so they also show while the tutorial pauses the game.
/// </summary>
public class AccuracyManager : Singleton<AccuracyManager>
{
    [Header("Internal References")][Space]
    public TextMeshProUGUI accuracyText;
    public TextMeshProUGUI accuracyShadowText;

    [Header("External References")][Space]
    public Library library;
    public GameManager gameManager;

    [Header("Attributes")][Space]
    public float fadeTime = 0.15f;
    public float showTime = 0.6f;

    Color shadowColor;
    Tweener impulseScaleTween;
    readonly Tweener[] accuracyTweens = new Tweener[4];
    readonly Tweener[] impulseTweens = new Tweener[4];

    void Start()
    {
        shadowColor = accuracyShadowText.color;
    }

    public void ShowMiss()
    {
        Show("Miss", library.missTextColor, shadowColor);
        Singleton<SoundManager>.Instance.Play("miss");
    }

    public void ShowGood()
    {
        Show("Good", library.goodTextColor, shadowColor);
    }

    public void ShowGreat()
    {
        Show("Great", library.greatTextColor, shadowColor);
    }

    public void ShowPerfect()
    {
        Show("Perfect", library.perfectTextColor, shadowColor);
    }

    public void ShowLucky()
    {
        Show("Lucky", library.luckyGreenColor, library.luckyPurpleColor);
    }

    /// <summary>
    /// The combo is shown as boost count + 1, as on the game-over screen.
    /// </summary>
    public void ShowBoost(int boostCount)
    {
        gameManager.impulseTxt.text = gameManager.impulseShadowTxt.text = "x" + (boostCount + 1);
        gameManager.impulseTxt.color = library.impulseOrangeColor;

        impulseScaleTween.Kill();
        gameManager.impulseTrans.localScale = Vector3.zero;
        impulseScaleTween = gameManager.impulseTrans.DOScale(1, fadeTime).SetEase(Ease.OutBack).SetUpdate(true);

        FadeInOut(impulseTweens, gameManager.impulseTxt, gameManager.impulseShadowTxt);
    }

    void Show(string term, Color color, Color shadow)
    {
        accuracyText.text = accuracyShadowText.text = LocalizationManager.GetTranslation(term);
        accuracyText.color = color;
        accuracyShadowText.color = shadow;

        FadeInOut(accuracyTweens, accuracyText, accuracyShadowText);
    }

    /// <summary>
    /// A new word cuts the previous one short, so its fade-out cannot hide the new word.
    /// </summary>
    void FadeInOut(Tweener[] tweens, TMP_Text text, TMP_Text shadow)
    {
        foreach (Tweener tween in tweens)
        {
            tween.Kill();
        }

        text.alpha = shadow.alpha = 0;
        tweens[0] = text.DOFade(1, fadeTime).SetUpdate(true);
        tweens[1] = shadow.DOFade(1, fadeTime).SetUpdate(true);
        tweens[2] = text.DOFade(0, fadeTime).SetDelay(fadeTime + showTime).SetUpdate(true);
        tweens[3] = shadow.DOFade(0, fadeTime).SetDelay(fadeTime + showTime).SetUpdate(true);
    }
}
