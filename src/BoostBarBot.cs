/*
 * Runs the bot's copy of the boost bar, with no visuals of its own: its slider loops up and down
 * like the player's. On the way up, once the slider passes topMark.value + 0.5, it sets available
 * and asks Bot.CheckImpulse to try a boost. Bot decides by chance and calls either Boost or
 * MissBoost.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BoostBarBot : Singleton<BoostBarBot>
{
    [Header("Internal References")][Space]
    public RectTransform trans;
    public Image barImage;
    public CanvasGroup thumbIcon;
    public Slider slider;
    public Slider topMark;
    public Image topMarkImage;

    [Header("External References")][Space]
    public GameManager gameManager;
    public UpgradeManager upgradeManager;

    [Header("Attributes")][Space]
    public float topMarkAdder = 0.0375f;
    public float barVelAdder = 0.05f;
    public bool isShowingBar;
    public bool isHolding;
    /// <summary>
    /// Blocks a second trigger until the falling slider drops below the top mark again.
    /// </summary>
    public bool available;
    public int boostCount;
    public int boostDoneForTutorial;
    public int boostBarDifficulty;
    public int boostBarMaxDifficulty;
    public float timeBar;
    /// <summary>
    /// Fixed at 1 rather than copied from timeBar, so every reset returns the loop to a 1 s tween.
    /// </summary>
    float originalTimeBar = 1f;
    Tweener tweenerBar;

    public void Holding ()
    {
        if (isShowingBar == false)
            return;

        isHolding = true;

        tweenerBar.Kill(false);
        tweenerBar = slider.DOValue(slider.maxValue, timeBar).SetEase(Ease.InCubic).SetUpdate(true).OnUpdate(delegate
        {
            // The trigger sits 0.5 above the mark. With the reset mark of 2.165, the bot is
            // prompted once the slider passes 2.665.
            if (slider.value > topMark.value + 0.5f && available == false)
            {
                available = true;
                Singleton<Bot>.Instance.CheckImpulse ();
            }

            if (slider.value >= slider.maxValue)
            {
                tweenerBar.Kill(false);
                Decreasing();
            }
        });
    }
    
    public void Decreasing ()
    {
        tweenerBar.Kill(false);
        tweenerBar = slider.DOValue(slider.minValue, timeBar).SetEase(Ease.OutCubic).SetUpdate(true).OnUpdate(delegate
        {
            if (slider.value < topMark.value && available == true)
            {
                available = false;
            }
            if (slider.value <= slider.minValue)
            {
                tweenerBar.Kill(false);
                Holding();
            }
        });
    }

    public void Boost ()
    {
        // Same guard as the player's Release, but with no top-mark test, because Bot has already
        // decided on success. This only snaps the slider down, counts the boost and steps the
        // difficulty.
        if (slider.value <= 0.1f || isShowingBar == false || (Enum.GameState == GameState.InHighscore))
            return;

        tweenerBar.Kill(false);
        tweenerBar = slider.DOValue(slider.minValue, 0.0001f).SetEase(Ease.OutCubic).SetUpdate(true);

        isHolding = false;
        
        boostCount++;

        thumbIcon.DOFade(0, 0.1f).OnComplete (delegate
        {
            ChangeDifficulty();
            Holding();
        });
    }

    public void MissBoost ()
    {
        // Hides the bar, waits 2 s, then shows it again with difficulty reset. Bot.canDoBoost is
        // set back to true only when the loop restarts; Bot.Impulse left it false after the miss.
        tweenerBar.Kill(false);
        tweenerBar = slider.DOValue(slider.minValue, 0.0001f).SetEase(Ease.OutCubic).SetUpdate(true);

        isHolding = false;

        Hide (0.2f);

        slider.DOValue (slider.minValue, 2f).OnComplete (delegate
        {
            Show (0.2f);
            topMark.value = 2.165f;
            timeBar = originalTimeBar;
            boostBarDifficulty = 0;
            slider.DOValue(slider.minValue, 0.2f).OnComplete (delegate
            {
                Holding();
                Singleton<Bot>.Instance.canDoBoost = true;
            });
        });
    }

    public void Empty ()
    {
        timeBar = originalTimeBar;
        boostCount = 0;
        boostBarDifficulty = 0;
        slider.value = 0;
        topMark.value = 2.165f;
        isShowingBar = false;
    }

    public void ChangeDifficulty ()
    {
        // Same stepping as the player's bar: the tween gets shorter and the mark higher, up to
        // boostBarMaxDifficulty steps.
        if (boostBarDifficulty < boostBarMaxDifficulty)
        {
            if (timeBar > 0.75)
                timeBar -= barVelAdder;

            boostBarDifficulty++;
            topMark.value += topMarkAdder;
        }
    }

    public void Hide (float time)
    {
        // Clearing the flag makes the next Holding call return, so the loop stops once the falling
        // tween reaches the minimum.
        isShowingBar = false;
    }

    public void Show (float time)
    {
        // The same four gates as the player's Show. Here passing them only sets the flag.
        if (Enum.GameState == GameState.InHighscore)
            return;

        if (upgradeManager.unlockedBoost == 0)
            return;

        if (gameManager.gameStarted == false)
            return;
        
        if (PlayerPrefs.GetInt ("FirstBounce") == 0)
            return;
        
        isShowingBar = true;
    }
}
