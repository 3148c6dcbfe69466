/*
 * Runs the player's boost timing bar. A slider tween rises to its maximum in Holding and falls
 * back in Decreasing, and each hands off to the other at its end, so the bar loops while
 * isShowingBar stays true. Release counts as a boost when the slider is at or above topMark. A
 * success raises the difficulty. A miss hides the bar, waits and resets it. Each state change is
 * passed on to newBoostBar. Each outcome also shifts the Bot's boostPercentage, which is then
 * saved to PlayerPrefs.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class BoostBar : Singleton<BoostBar>
{
    [Header("Internal References")][Space]
    public RectTransform trans;
    public CanvasGroup holdReleaseGroup;
    public TextMeshProUGUI tapText;
    public TextMeshProUGUI tapShadowText;
    public Image barImage;
    public CanvasGroup thumbIcon;
    public Slider slider;
    public Slider topMark;
    public Image topMarkImage;

    [Header("External References")][Space]
    public GameManager gameManager;
    public UpgradeManager upgradeManager;
    public TutorialManager tutorialManager;
    public Bouncee bouncee;
    public NewBoostBar newBoostBar;

    [Header("Attributes")][Space]
    public float topMarkAdder = 0.0375f;
    public float barVelAdder = 0.05f;
    public bool isShowingBar;
    public bool isHolding;
    public int boostCount;
    public int boostDoneForTutorial;
    public int boostBarDifficulty;
    public int boostBarMaxDifficulty;
    public float timeBar;
    /// <summary>
    /// Copied from timeBar in Awake so Empty and the miss path can undo the speed-ups that
    /// ChangeDifficulty applies.
    /// </summary>
    float originalTimeBar;
    /// <summary>
    /// The one stored slider tween. Each method kills it before assigning a new one, so the rising
    /// and falling phases never run together.
    /// </summary>
    Tweener tweenerBar;

    void Awake ()
    {
        originalTimeBar = timeBar;
    }

    public void Holding ()
    {
        // Returning here is what ends the loop after Hide or Empty: the next call from Decreasing
        // at the minimum goes no further.
        if (isShowingBar == false)
            return;

        isHolding = true;

        newBoostBar.Holding(timeBar);
        tweenerBar.Kill(false);
        // InCubic starts the climb slowly and speeds it up toward the maximum. newBoostBar gets
        // its falling phase only from this callback, because Decreasing itself doesn't notify it.
        tweenerBar = slider.DOValue(slider.maxValue, timeBar).SetEase(Ease.InCubic).SetUpdate(true).OnUpdate(delegate
        {
            if (slider.value >= slider.maxValue)
            {
                tweenerBar.Kill(false);
                Decreasing();
                newBoostBar.Decreasing(timeBar);
            }
        });
    }
    
    public void Decreasing ()
    {
        tweenerBar.Kill(false);
        // OutCubic drops fast, then eases into the minimum, where Holding restarts the climb.
        tweenerBar = slider.DOValue(slider.minValue, timeBar).SetEase(Ease.OutCubic).SetUpdate(true).OnUpdate(delegate
        {
            if (slider.value <= slider.minValue)
            {
                tweenerBar.Kill(false);
                Holding();
            }
        });
    }

    public void Release ()
    {
        // Short releases (0.1 or below), hidden bars and the highscore state are ignored, and the
        // loop carries on untouched.
        if (slider.value <= 0.1f || isShowingBar == false || (Enum.GameState == GameState.InHighscore))
            return;

        if (slider.value >= topMark.value)
        {
            tweenerBar.Kill(false);
            newBoostBar.Release();
            // A 0.0001 s tween snaps the slider to its minimum. It is stored in tweenerBar, so the
            // next Holding call kills it.
            tweenerBar = slider.DOValue(slider.minValue, 0.0001f).SetEase(Ease.OutCubic).SetUpdate(true);

            isHolding = false;
            
            // Adds 10 only while under 90. From 80 it reaches 90 and stays there; from 85 it lands
            // on 95.
            if (Singleton<Bot>.Instance.boostPercentage < 90)
                Singleton<Bot>.Instance.boostPercentage += 10;
            
            tutorialManager.stopedGameForBoost = false;
            boostCount++;
            bouncee.Impulse(bouncee.extraBoostPower);
            AccuracyManager.Instance.ShowBoost (boostCount);
            // unlockedBoost 1 is the tutorial stage. Time scale is restored to 1, and once
            // boostCount exceeds boostDoneForTutorial the stage is raised to 2 and saved. Until
            // then, tutorialManager.StopGameForBoost is called for another round.
            if (upgradeManager.unlockedBoost == 1)
            {
                Time.timeScale = 1;
                if (boostCount > boostDoneForTutorial)
                {
                    upgradeManager.unlockedBoost = 2;
                    PlayerPrefs.SetInt ("Unlocked Boost", upgradeManager.unlockedBoost);
                    bouncee.time -= 1.7f;
                    StartCoroutine (bouncee.Timer());

                    holdReleaseGroup.DOFade(0, 0.2f).SetUpdate(true);

                    tutorialManager.holdGroup.DOFade(0, 0.2f).SetUpdate(true);
                }
                else
                {
                    thumbIcon.DOFade(0, 0.2f).SetUpdate(true);

                    tutorialManager.StopGameForBoost ();
                }
            }
            // After the thumb fades, difficulty rises one step and the loop restarts from the
            // minimum.
            thumbIcon.DOFade(0, 0.1f).OnComplete (delegate
            {
                ChangeDifficulty();
                Holding();
            });
        }
        else if (upgradeManager.unlockedBoost > 1)
        {
            // Misses only count from stage 2 on. In the tutorial stage a release below the mark
            // changes nothing except the save at the end.
            if (Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }
            // Subtracts 5 only while above 20, so the value settles between 16 and 20 (for
            // example, 21 becomes 16).
            if (Singleton<Bot>.Instance.boostPercentage > 20)
            {
                Singleton<Bot>.Instance.boostPercentage -= 5;
            }

            tweenerBar.Kill(false);
            newBoostBar.Release();
            tweenerBar = slider.DOValue(slider.minValue, 0.0001f).SetEase(Ease.OutCubic).SetUpdate(true);

            isHolding = false;

            Hide (0.2f);

            AccuracyManager.Instance.ShowMiss ();

            // The 2 s tween toward the minimum works as a pause. Afterwards the bar reappears with
            // speed, top mark and difficulty reset, and a further 0.2 s passes before the climb
            // restarts.
            slider.DOValue (slider.minValue, 2f).OnComplete (delegate
            {
                Show (0.2f);
                newBoostBar.ResetBar();
                topMark.value = 2.165f;
                timeBar = originalTimeBar;
                boostBarDifficulty = 0;
                slider.DOValue(slider.minValue, 0.2f).OnComplete (delegate
                {
                    Holding();
                });
            });
        }

        // Runs for every release that passes the first check, so the value is saved even when it
        // didn't change.
        PlayerPrefs.SetInt("BoostPercentage", Singleton<Bot>.Instance.boostPercentage);
    }

    /// <summary>
    /// Resets everything for a new run. Clearing isShowingBar makes the next Holding call return,
    /// so the loop stops.
    /// </summary>
    public void Empty ()
    {
        timeBar = originalTimeBar;
        boostCount = 0;
        boostBarDifficulty = 0;
        slider.value = 0;
        topMark.value = 2.165f;
        isShowingBar = false;
        newBoostBar.ResetBar();
        tutorialManager.holdTween.Kill(false);
        thumbIcon.DOFade(0, 0.001f);
    }

    /// <summary>
    /// Each step, up to boostBarMaxDifficulty steps, raises topMark by topMarkAdder and, while
    /// timeBar is above 0.75, shortens it by barVelAdder. For example, from timeBar 1 and mark
    /// 2.165, one step gives 0.95 and 2.2025.
    /// </summary>
    public void ChangeDifficulty ()
    {
        if (boostBarDifficulty < boostBarMaxDifficulty)
        {
            if (timeBar > 0.75)
                timeBar -= barVelAdder;

            boostBarDifficulty++;
            topMark.value += topMarkAdder;
            newBoostBar.ChangeDifficulty();
        }
    }

    public void Hide (float time)
    {
        isShowingBar = false;

        // The hold/release hint vanishes at once, while the bar images fade over time.
        holdReleaseGroup.DOFade(0, 0.0001f);

        barImage.DOFade(0, time);
        newBoostBar.Hide(time);
        topMarkImage.DOFade(0, time);
        thumbIcon.DOFade(0, 0.2f);

        tutorialManager.holdTween.Kill(false);
    }

    public void Show (float time)
    {
        // Show is refused in the highscore state, before boost is unlocked, before the game
        // starts, and while the FirstBounce pref is 0. It doesn't start the loop; callers follow
        // it with Holding.
        if (Enum.GameState == GameState.InHighscore)
            return;

        if (upgradeManager.unlockedBoost == 0)
            return;

        if (gameManager.gameStarted == false)
            return;
        
        if (PlayerPrefs.GetInt ("FirstBounce") == 0)
            return;
        
        tutorialManager.HoldTween ();

        isShowingBar = true;
        
        newBoostBar.Show (time);

        barImage.DOFade(0.5f, time).SetUpdate(true);
        topMarkImage.DOFade(1, time).SetUpdate(true);
    }
}
