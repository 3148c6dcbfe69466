/*
 * Runs one round of the bouncing game from menu to result screen. SetupMenu resets the player, the
 * bot and the bars, then loads saved records. The first screen press in the InMenu state calls
 * StartGame. At the end of a flight, RegisterHighscore and RegisterScore save the records and the
 * reward, then start chained DOTween sequences that count up height, combo and bonuses before
 * showing the retry prompt. The shared game state (Interval, InMenu, InHighscore) and the flags
 * gameStarted, highscore and newHighBoost decide which input and which animation branches apply.
 * Retry only works after the result chain sets isShowingRetry; it resets the scene behind a black
 * fade and runs SetupMenu again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;

public class GameManager : Singleton<GameManager>
{
    #region References
    [Header("External References")]
    [Space]
    public Transform recordMarker;
    public Library library;
    public Bouncee bouncee;
    public Bouncer bouncer;
    public Bot bot;
    public LuckBar luckBar;
    public BoostBar boostBar;
    public BoostBarBot boostBarBot;
    public CameraFollow cameraFollow;
    public UpgradeManager upgradeManager;
    public FakeRecordsGenerator fakeRecordsGenerator;

    [Space]
    public CanvasGroup splashGroup;
    public CanvasGroup menuGroup;
    public CanvasGroup inGameGroup;
    public CanvasGroup gameOverGroup;
    public Image gameOverImage;

    [Space]
    [Header("Menu")]
    public GameObject bestRecordObject;
    public GameObject bannerSkin;

    [Space]
    public Image fadeImage;
    public Image screenButton;
    public Image screenBoostButton;

    [Space]
    public CanvasGroup bounceButtonGroup;
    public CanvasGroup luckButtonGroup;
    public CanvasGroup earningsButtonGroup;
    public CanvasGroup boostPowerButtonGroup;
    public CanvasGroup skinsButtonGroup;

    [Space]
    public TextMeshProUGUI highBoostValueText;
    public TextMeshProUGUI highBoostValueShadowText;
    public TextMeshProUGUI highscoreValueText;
    public TextMeshProUGUI highscoreValueShadowText;

    [Space, Header("In Game")] 
    public Transform balloonGroupTrans;
    public Transform[] balloonsTrans;
    public MeshRenderer[] ballonsMesh;
    public RectTransform impulseTrans;
    public TextMeshProUGUI impulseTxt;
    public TextMeshProUGUI impulseShadowTxt;

    [Space]
    [Header("Game Over")]
    public TextMeshProUGUI comboValueText;
    public TextMeshProUGUI comboValueShadowText;
    public TextMeshProUGUI heightText;
    public TextMeshProUGUI heightShadowText;
    public TextMeshProUGUI newRecordValueText;
    public TextMeshProUGUI newRecordValueShadowText;
    public TextMeshProUGUI newRecordText;
    public TextMeshProUGUI newRecordShadowText;
    public TextMeshProUGUI currencyEarnedText;
    public TextMeshProUGUI currencyEarnedShadowText;
    public TextMeshProUGUI bonusText;
    public TextMeshProUGUI bonusShadowText;
    public TextMeshProUGUI retryText;
    public Transform newRecordTransform;
    public Transform currencyEarnedTransform;
    public Transform currentHeightValueTrans;
    public Transform heightValueTrans;
    public Transform bonusTransform;
    public CanvasGroup newRecordGroup;
    public CanvasGroup bonusGroup;
    public CanvasGroup comboValueGroup;
    public CanvasGroup newRecordFTGroup; // FT = First Time
    public CanvasGroup rewardedGroup;
    public bool isShowingRetry;
    
    [Space]
    [Header("Sky Color")]
    public Material skyMaterial;
    public Material planeMaterial;
    public Texture2D morningSky;
    public Texture2D afternoonSky;
    #endregion

    #region Attributes
    [Space]
    [Header("Attributes")]
    public int currentHighscore;
    /// <summary>
    /// highscore drives the result animation and the reward multiplier, while newHighscore makes
    /// RegisterScore swap the raw height for the truncated record. RegisterHighscore sets both when
    /// the record is beaten, and SetupMenu clears both.
    /// </summary>
    public bool gameStarted, pause, highscore, newHighscore, newHighBoost;
    public int currencyEarned;
    public int finalCurrencyEarned;
    /// <summary>
    /// Start delay for BonusEarnsAnimation's count-up. RegisterScore sets it to 0.2 just before it
    /// chains into the combo or bonus animation.
    /// </summary>
    float delay;
    public int currentBoostCount;
    /// <summary>
    /// Combo counts are stored one lower than the multiplier shown: a stored 3 displays as "4X",
    /// and 0 displays as "0X", so "1X" never appears. previousHighBoost keeps the record as it was
    /// at the last load, so the "New Combo" banner can show the old value after highBoostCount has
    /// been overwritten.
    /// </summary>
    int highBoostCount, previousHighBoost;
    /// <summary>
    /// Loaded from or seeded into PlayerPrefs by LoadGameManagerData; SkinBannerNewLocation later
    /// overwrites the saved value.
    /// </summary>
    public int newSkinBannerYPosition;
    public int newSkinBannerYPositionAdder;
    /// <summary>
    /// Raw height passed to RegisterHighscore. It is truncated to int for record comparison and is
    /// replaced by the integer record when a new highscore is set.
    /// </summary>
    public float originalScore;
    #endregion

    [Space]
    [Header("Logo")]
    public Image logo;
    public Sprite frenchLogo;
    public Sprite englishLogo;

    const string highscoreString = "Highscore";
    const string highsBoostString = "High Boost";
    const string firstBoostString = "First Boost";

    WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    public bool showingSplash = true;

    Vector3 bonusOriginalPos;
    /// <summary>
    /// Kept so StopBalloons can kill the rise started by RaiseBalloons before snapping the group
    /// back.
    /// </summary>
    Tweener balloonsTween;

    /// <summary>
    /// Raised by Retry while the screen is fully black, after the core objects have reset, so
    /// subscribers can reset their own assets unseen.
    /// </summary>
    public static Action OnResetAssets;

    void Awake()
    {
        // The integer overload of Random.Range excludes its maximum, so this yields 0 or 1. Each
        // branch sets the sky texture, the camera's starting fog colour and the ground colour as a
        // matching set.
        int randomSky = UnityEngine.Random.Range(0, 2);

        if (randomSky == 0)
        {
            skyMaterial.mainTexture = morningSky;
            cameraFollow.initialColor = library.blueFog;
            planeMaterial.color = library.bluePlane;
        }
        else if (randomSky == 1)
        {
            skyMaterial.mainTexture = afternoonSky;
            cameraFollow.initialColor = library.orangeFog;
            planeMaterial.color = library.orangePlane;
        }

        // Compares the translated App_Name entry with a fixed string. A match picks the English
        // logo; any other translation falls back to the French one.
        if (I2.Loc.LocalizationManager.GetTranslation("App_Name") == "Double Bounce")
        {
            logo.sprite = englishLogo;
        }
        else
        {
            logo.sprite = frenchLogo;
        }
    }

    void Start()
    {
        // Cached before any tween moves the bonus label, because every bonus fly-in ends by
        // restoring this position.
        bonusOriginalPos = bonusTransform.localPosition;

        // SetupMenu leaves the state at Interval, so screen presses are ignored until the splash
        // fade below finishes (1 s delay plus 0.2 s) and switches to InMenu.
        SetupMenu();

        splashGroup.DOFade(0f, 0.2f).SetDelay(1f).SetEase(Ease.Linear).OnComplete(() =>
        {
            showingSplash = false;
            splashGroup.blocksRaycasts = false;
            bounceButtonGroup.blocksRaycasts = true;
            luckButtonGroup.blocksRaycasts = true;
            earningsButtonGroup.blocksRaycasts = true;
            boostPowerButtonGroup.blocksRaycasts = true;
            skinsButtonGroup.blocksRaycasts = true;
            Enum.GameState = GameState.InMenu;
        });

        // Reading .material gives each renderer its own material instance, so colouring one
        // balloon does not recolour the others. Indices 0 to 13 are used, as two runs of the same
        // seven colours, so the array needs at least 14 entries.
        ballonsMesh[0].material.SetColor("_Color", new Color(0.8f, 0.2f, 0.2f));
        ballonsMesh[1].material.SetColor("_Color", new Color(0.2f, 0.8f, 0.2f));
        ballonsMesh[2].material.SetColor("_Color", new Color(0.2f, 0.2f, 0.8f));
        ballonsMesh[3].material.SetColor("_Color", new Color(0.8f, 0.8f, 0.2f));
        ballonsMesh[4].material.SetColor("_Color", new Color(0.8f, 0.2f, 0.8f));
        ballonsMesh[5].material.SetColor("_Color", new Color(0.2f, 0.8f, 0.8f));
        ballonsMesh[6].material.SetColor("_Color", new Color(0.8f, 0.8f, 0.8f));

        ballonsMesh[7].material.SetColor("_Color", new Color(0.8f, 0.2f, 0.2f));
        ballonsMesh[8].material.SetColor("_Color", new Color(0.2f, 0.8f, 0.2f));
        ballonsMesh[9].material.SetColor("_Color", new Color(0.2f, 0.2f, 0.8f));
        ballonsMesh[10].material.SetColor("_Color", new Color(0.8f, 0.8f, 0.2f));
        ballonsMesh[11].material.SetColor("_Color", new Color(0.8f, 0.2f, 0.8f));
        ballonsMesh[12].material.SetColor("_Color", new Color(0.2f, 0.8f, 0.8f));
        ballonsMesh[13].material.SetColor("_Color", new Color(0.8f, 0.8f, 0.8f));

        // Tweens a local float from -100 to -80 every 4 s along the library curve and repeats
        // without end. Each update writes that angle as the X rotation of every balloon, with Y
        // and Z fixed at 90 and -90.
        float rot = -100f;
        DOTween.To(() => rot, t => rot = t, -80, 4f).SetEase(library.balloonSwayCurve).SetLoops(-1).OnUpdate(() =>
        {
            for (int i = 0; i < balloonsTrans.Length; i++)
            {
                balloonsTrans[i].localEulerAngles = new Vector3(rot, 90, -90);
            }
        });
    }

    /// <summary>
    /// The two full-screen images swap which one takes raycasts, so taps reach either the normal
    /// bounce button or the boost button, never both.
    /// </summary>
    public void EnableButtonScreen()
    {
        screenButton.raycastTarget = true;
        screenBoostButton.raycastTarget = false;
    }

    public void DisableButtonScreen()
    {
        screenButton.raycastTarget = false;
        screenBoostButton.raycastTarget = true;
    }

    /// <summary>
    /// Shared by Start and Retry to rebuild the menu. Setting Interval first makes the screen
    /// handlers ignore input while the reset runs.
    /// </summary>
    void SetupMenu()
    {
        Enum.GameState = GameState.Interval;
        
        upgradeManager.EnableUpgradeButtons();
        EnableButtonScreen();
        gameStarted = false;
        bouncer.charging = false;
        newHighBoost = false;
        cameraFollow.lastBoost = false;

        highscore = false;
        newHighscore = false;

        bouncee.currentHeight = 0;
        bouncee.internalBoostCount = 0;
        bouncee.currentExtraBounce = 1;

        bot.currentHeight = 0;
        bot.internalBoostCount = 0;
        bot.currentExtraBounce = 1;

        newRecordFTGroup.alpha = 1;
        comboValueGroup.alpha = 0;

        bouncee.trans.position = new Vector3(0, 9.15f, 0);

        // With no FirstBounce key, the bot, the record marker and the upgrade objects are hidden
        // and the tutorial starts. StartGame is called directly, so play begins without the menu;
        // gameStarted was cleared above, so the call is not skipped.
        if (!PlayerPrefs.HasKey("FirstBounce"))
        {
            bot.character.SetActive(false);
            bestRecordObject.SetActive(false);
            upgradeManager.HideGameObjects();

            TutorialManager.Instance.StartTutorialFlow();

            StartGame();
        }
        else
        {
            TutorialManager.Instance.HideTutorial();
            bot.character.SetActive(true);
            bestRecordObject.SetActive(true);
            upgradeManager.ShowGameObjects();
        }

        boostBar.Empty();
        boostBarBot.Empty();

        // Must run before the texts below, which read currentHighscore and highBoostCount. Because
        // Retry also comes through here, previousHighBoost is re-synced to the saved record every
        // round.
        LoadGameManagerData();

        upgradeManager.LoadUpgradeData();
        upgradeManager.CheckUnlockedBoost();
        upgradeManager.Setup();
        upgradeManager.CheckUpgradeButtons();

        highscoreValueShadowText.text = highscoreValueText.text = currentHighscore.ToString() + " " + I2.Loc.LocalizationManager.GetTranslation("Meters");

        // Example: a stored count of 2 shows "3X".
        highBoostValueText.text = highBoostValueShadowText.text = highBoostCount == 0 ? "0X" : (highBoostCount + 1).ToString() + "X";

        SkinBanner.Instance.Setup();

        SkinManager.Instance.unlockedNewSkin = false;

        StopBalloons();
    }

        public void ScreenButtonDownAction()
    {
        // Only acts in InMenu. On the first press gameStarted is still false, so charging is
        // skipped and StartGame begins the round; later presses charge, and StartGame returns at
        // once.
        if (Enum.GameState != GameState.InMenu) return;

        if (gameStarted) bouncer.StartCharging();

        StartGame();
    }

    public void ScreenButtonUpAction()
    {
        if (Enum.GameState != GameState.InMenu) return;

        // Since the down handler already set gameStarted, releasing the very first press also
        // reaches Bounce while the bouncee has not flown yet.
        if (!bouncee.flew && gameStarted) bouncer.Bounce();

        StartGame();
    }

    public void ScreenButtonBoostDownAction()
    {
        // Boost release needs a boost level above 1.
        if (upgradeManager.currentBoostLevel > 1) boostBar.Release();
    }

    /// <summary>
    /// Switching to InHighscore stops both screen handlers from reacting while the results play.
    /// </summary>
    public void RegisterHighscore(float score)
    {
        Enum.GameState = GameState.InHighscore;
        originalScore = score;

        currentBoostCount = boostBar.boostCount;

        // The new combo record is saved and flagged at once; previousHighBoost still holds the old
        // value for the banner.
        if (currentBoostCount > highBoostCount)
        {
            highBoostCount = currentBoostCount;
            PlayerPrefs.SetInt(highsBoostString, highBoostCount);
            AnalyticsManager.Instance?.FireAnalyticsEvent("HighCombo", null, new Dictionary<string, object>() { { "Count", highBoostCount } }, highBoostCount);
            newHighBoost = true;
        }
        else
        {
            AnalyticsManager.Instance?.FireAnalyticsEvent("Combo", null, new Dictionary<string, object>() { { "Count", currentBoostCount } }, currentBoostCount);
        }

        // Comparison uses the truncated height. Example: 152.9 against a record of 150 gives 152 >
        // 150. The banner is first filled with the old record (150), and the animation's OnStart
        // later swaps in 152.
        if ((int)originalScore > currentHighscore)
        {
            newHighscore = true;
            highscore = false;

            newRecordValueText.text = newRecordValueShadowText.text = currentHighscore.ToString();
            
            currentHighscore = (int)originalScore;
            PlayerPrefs.SetInt(highscoreString, currentHighscore);
            
            AnalyticsManager.Instance?.FireAnalyticsEvent(highscoreString, null, new Dictionary<string, object>() { { "Height", currentHighscore } }, currentHighscore);

            // The marker starts at x = -10 and slides to -6, the same x that LoadGameManagerData
            // uses. The 4.3 offset is also applied there.
            recordMarker.localPosition = new Vector3(-10, currentHighscore + 4.3f, 0);
            recordMarker.DOLocalMoveX(-6, 0.3f);
            SoundManager.Instance.Play("newRecord");

            highscore = true;
        }

        cameraFollow.PSfast.GetComponent<ParticleSystem>().Pause();
        cameraFollow.PSslow.GetComponent<ParticleSystem>().Pause();

        // When a skin was unlocked during the run, the skin UI takes over and RegisterScore is not
        // started from here. The 0.001 s fades set the overlay alpha almost instantly.
        if (!SkinManager.Instance.unlockedNewSkin)
        {
            RegisterScore();
            gameOverImage.DOFade(0.78f, 0.001f);
        }
        else
        {
            gameOverImage.DOFade(0f, 0.001f);

            inGameGroup.alpha = 0;

            SkinManager.Instance.ShowUnlockedSkinUI();
        }
    }

    /// <summary>
    /// Rate is 1.8 when both the height and combo records were beaten, 1.4 when exactly one was,
    /// and 1 otherwise.
    /// </summary>
    public void RegisterScore()
    {
        float multiplierRate = 1;

        if (highscore && newHighBoost) multiplierRate = 1.8f;
        else if ((highscore && !newHighBoost) || (newHighBoost && !highscore)) multiplierRate = 1.4f;
        else multiplierRate = 1;

        retryText.alpha = 0;

        newRecordText.text = newRecordShadowText.text = I2.Loc.LocalizationManager.GetTranslation("New Record");
        heightValueTrans.localScale = Vector3.one;
        heightValueTrans.localPosition = new Vector2(heightValueTrans.localPosition.x, 178);
        EnableButtonScreen();

        // With a new record the counted height and the reward use the integer record (for example
        // 152 instead of 152.9); otherwise the raw float is used.
        if (newHighscore)
        {
            originalScore = currentHighscore;
        }

        currencyEarnedText.text = currencyEarnedShadowText.text = "<sprite=0>0";

        // Example: height 152 and combo count 3 give round(15.2) = 15 plus (3+1)*10 = 40, so 55.
        // With earnings level 2, a 25% multiplier and one record, ceil(55*1.25*1.4 = 96.25) = 97.
        // At level 1 it is round(55*1.4) = 77. RoundToInt sends .5 to the even integer, so 25 m
        // gives 2.
        currencyEarned = Mathf.RoundToInt(originalScore / 10f);
        currencyEarned += Mathf.RoundToInt(currentBoostCount > 0 ? ((currentBoostCount + 1) * 10) : 0);
        finalCurrencyEarned = upgradeManager.currentEarningsLevel > 1 ? Mathf.CeilToInt(currencyEarned * (1 + upgradeManager.currentEarningsMultiplier / 100f) * multiplierRate) : Mathf.RoundToInt(currencyEarned * multiplierRate);
        // The reward is added and saved right away; the animations below only catch the display up
        // to it.
        upgradeManager.currentCurrencyAmount += finalCurrencyEarned;
        PlayerPrefs.SetInt(upgradeManager.currencyAmountString, upgradeManager.currentCurrencyAmount);

        float tweenScore = 0;
        // Evaluates to 0.6 with a record and 0 otherwise. The height count then starts after 0.8 s
        // or 0.2 s and runs 0.5 s, playing the count sound on every update.
        float scoreDelay = highscore ? 0.1f + 0.5f : -0.2f + 0.2f;
        DOTween.To(() => tweenScore, t => tweenScore = t, originalScore, 0.5f).SetEase(Ease.Linear).OnUpdate(() =>
        {
            heightShadowText.text = heightText.text = ((int)tweenScore).ToString();
            SoundManager.Instance.Play("count");
        }).SetDelay(0.2f + scoreDelay).OnComplete(() =>
        {
            delay = 0.2f;

            // With a record, the banner fades in and pops before the chain continues. Both
            // branches then go to the combo count if there was any combo, or straight to the
            // currency count.
            if (highscore)
            {
                newRecordGroup.DOFade(1, 0.2f).SetDelay(0.4f);
                newRecordTransform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.25f).SetEase(library.bouncerCurve).SetDelay(0.8f).OnStart(() =>
                {
                    newRecordValueText.text = newRecordValueShadowText.text = currentHighscore.ToString();
                    SoundManager.Instance.Play("highscore");
                }).OnComplete(() =>
                {
                    if (currentBoostCount > 0) HighComboAnimation();
                    else BonusEarnsAnimation();
                });
            }
            else
            {
                if (currentBoostCount > 0) HighComboAnimation();
                else BonusEarnsAnimation();
            }
        });


        // Menu texts are refreshed now so they already show the new records; SetupMenu rewrites
        // them after Retry as well.
        highscoreValueText.text = highscoreValueShadowText.text = currentHighscore.ToString() + " " + I2.Loc.LocalizationManager.GetTranslation("Meters");
        highBoostValueText.text = highBoostValueShadowText.text = highBoostCount == 0 ? "0X" : (highBoostCount + 1).ToString() + "X";


        // Shares scoreDelay with the height count, so with a record the panel swap waits 0.6 s.
        inGameGroup.DOFade(0, 0.2f).SetDelay(scoreDelay);
        gameOverGroup.DOFade(1, 0.2f).SetDelay(scoreDelay);
    }

    public void HighComboAnimation()
    {
        // Guards direct calls; RegisterScore only calls this when the count is positive.
        if (currentBoostCount < 1) return;

        // Counts from 2 to count+1 to match the displayed multiplier: a count of 3 shows x2 up to
        // x4. The count is copied locally for the closure.
        float tweenCombo = 2;
        comboValueText.text = comboValueShadowText.text = "x0";

        int localCurrentBoostCount = currentBoostCount;

        // Shrinks the height readout to half and lifts it 250 units to make room for the combo
        // value.
        heightValueTrans.DOScale(new Vector2(0.5f, 0.5f), 0.2f).SetDelay(0.3f);
        heightValueTrans.DOLocalMoveY(heightValueTrans.localPosition.y + 250f, 0.2f).SetDelay(0.3f).OnComplete(() =>
        {
            // For a new combo record, the first-time banner and the record banner hide, and the
            // banner is relabelled "New Combo" showing the previous record. The later OnStart
            // replaces it with the new value.
            if (newHighBoost)
            {
                newRecordFTGroup.DOFade(0, 0.25f); // FTUE_Banner

                newRecordGroup.DOFade(0, 0.2f).OnComplete(() =>
                {
                    newRecordText.text = newRecordShadowText.text = I2.Loc.LocalizationManager.GetTranslation("New Combo");
                    newRecordValueText.text = newRecordValueShadowText.text = previousHighBoost == 0 ? "x0" : "x" + (previousHighBoost + 1).ToString();
                });
            }
            
            comboValueGroup.DOFade(1, 0.2f).SetDelay(0.1f).OnComplete(() =>
            {
                DOTween.To(() => tweenCombo, t => tweenCombo = t, localCurrentBoostCount + 1, 0.5f).OnUpdate(() =>
                {
                    SoundManager.Instance.Play("count");
                    comboValueText.text = comboValueShadowText.text = "x" + ((int)tweenCombo).ToString();
                }).OnComplete(() =>
                {
                    // Mirrors the highscore banner pop, then continues to the currency count.
                    if (newHighBoost)
                    {
                        newRecordGroup.DOFade(1, 0.2f).SetDelay(0.4f);
                        newRecordTransform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.25f).SetEase(library.bouncerCurve).SetDelay(0.8f).OnStart(() =>
                        {
                            newRecordValueText.text = newRecordValueShadowText.text = "x" + (currentBoostCount + 1).ToString();
                            SoundManager.Instance.Play("highscore");
                        }).OnComplete(() =>
                        {
                            BonusEarnsAnimation();
                        });
                        
                    }
                    else
                    {
                        BonusEarnsAnimation();
                    }
                });
            });
            
        });
    }

    /// <summary>
    /// Counts the base reward (before any multiplier) from 0 over 0.4 s after delay. It then flies
    /// a record-bonus label into the total, and, when the earnings upgrade is above level 1, a
    /// second label for the upgrade percentage. The chain ends by enabling the retry prompt and the
    /// game-over panel's raycasts.
    /// </summary>
    public void BonusEarnsAnimation()
    {
        bonusText.fontSize = 65f;
        bonusShadowText.fontSize = 65f;

        float tweenEarnings = 0;
        DOTween.To(() => tweenEarnings, t => tweenEarnings = t, currencyEarned, 0.4f).SetEase(Ease.Linear).OnUpdate(() =>
        {
            currencyEarnedText.text = currencyEarnedShadowText.text = "<sprite=0>" + (int)tweenEarnings;
            SoundManager.Instance.Play("count");
        }).SetDelay(delay).OnComplete(() =>
        {
            if (highscore && newHighBoost)
            {
                bonusText.text = "<color=#FFD400>+80%</color>";
                bonusShadowText.text = "+80%";
                bonusGroup.DOFade(1, 0.2f);
                bonusTransform.DOMoveY(currencyEarnedTransform.position.y, 0.3f).SetDelay(0.4f).SetEase(Ease.Linear);
                bonusGroup.DOFade(0, 0.15f).SetDelay(0.55f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    currencyEarnedTransform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f).SetEase(library.bouncerCurve);
                    // This intermediate figure is the base times 1.8 only. The final total shown
                    // later can be higher because it also applies the earnings multiplier with
                    // ceiling: 55 shows 99 here, then ceil(55*1.25*1.8) = 124.
                    currencyEarnedText.text = currencyEarnedShadowText.text = "<sprite=0>" + Mathf.RoundToInt(currencyEarned * 1.8f);
                    bonusTransform.localPosition = bonusOriginalPos;
                    // After the fly-in, the same label is rewritten to the earnings-upgrade
                    // percentage so the second fly-in below can reuse it.
                    bonusText.text = "<color=#AEE458>+" + (int)upgradeManager.currentEarningsMultiplier + "%</color>";
                    bonusShadowText.text = "+" + (int)upgradeManager.currentEarningsMultiplier + "% ";
                });
            }
            else if ((highscore && !newHighBoost) || (newHighBoost && !highscore))
            {
                bonusText.text = "<color=#FFD400>+40%</color>";
                bonusShadowText.text = "+40%";
                bonusGroup.DOFade(1, 0.2f);
                bonusTransform.DOMoveY(currencyEarnedTransform.position.y, 0.3f).SetDelay(0.4f).SetEase(Ease.Linear);
                bonusGroup.DOFade(0, 0.15f).SetDelay(0.55f).SetEase(Ease.Linear).OnComplete(() =>
                {

                    currencyEarnedTransform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f).SetEase(library.bouncerCurve);
                    currencyEarnedText.text = currencyEarnedShadowText.text = "<sprite=0>" + Mathf.RoundToInt(currencyEarned * 1.4f);
                    bonusTransform.localPosition = bonusOriginalPos;
                    bonusText.text = "<color=#AEE458>+" + (int)upgradeManager.currentEarningsMultiplier + "%</color>";
                    bonusShadowText.text = "+" + (int)upgradeManager.currentEarningsMultiplier + "% ";
                });
            }
            else
            {
                // No record bonus: the label is only prepared for the earnings fly-in.
                bonusText.text = "<color=#AEE458>+" + (int)upgradeManager.currentEarningsMultiplier + "%</color>";
                bonusShadowText.text = "+" + (int)upgradeManager.currentEarningsMultiplier + "%";
            }
            

            // The 0.7 s adder waits for the record-bonus fly-in so the two labels do not overlap.
            // At level 1 or below, the figure already shown equals finalCurrencyEarned, since both
            // round the same product, and retry appears after 0.8 s with a record or at once
            // without.
            if (upgradeManager.currentEarningsLevel > 1)
            {
                float adder = ((newHighBoost || highscore) ? 0.7f : 0);
                bonusGroup.DOFade(1, 0.2f).SetDelay(0.2f + adder);
                bonusTransform.DOMoveY(currencyEarnedTransform.position.y, 0.3f).SetDelay(0.6f + adder).SetEase(Ease.Linear);
                bonusGroup.DOFade(0, 0.15f).SetDelay(0.75f + adder).SetEase(Ease.Linear).OnComplete(() =>
                {
                    currencyEarnedText.text = currencyEarnedShadowText.text = "<sprite=0>" + finalCurrencyEarned;
                    currencyEarnedTransform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f).SetEase(library.bouncerCurve).OnComplete(() =>
                    {
                        retryText.DOFade(1, 0.2f).OnComplete(() =>
                        {
                            isShowingRetry = true;
                        });
                        gameOverGroup.blocksRaycasts = true;
                    });
                });
            }
            else
            {
                float delayButton = (newHighBoost || highscore) ? 0.8f : 0;
                retryText.DOFade(1, 0.2f).SetDelay(delayButton).OnComplete(() =>
                {
                    isShowingRetry = true;
                });
                gameOverGroup.blocksRaycasts = true;
            }
        });
    }

    /// <summary>
    /// Only silences audio and hides the reward offer; the ad itself is not shown from this method.
    /// </summary>
    public void ShowRewardedAd()
    {
        LockGame();

        rewardedGroup.alpha = 0;
        rewardedGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Takes back the reward added earlier, scales it and adds it again. Example: 97 with
    /// multiplier 2 makes the balance -97 +194. Retry is hidden and blocked until the fly-in chain
    /// below re-enables it. The {0} format follows the current culture, so 1.5 may print with a
    /// comma.
    /// </summary>
    public void WatchedRewardedAds(float multiplier)
    {
        UnlockGame();

        retryText.alpha = 0;
        isShowingRetry = false;

        upgradeManager.currentCurrencyAmount -= finalCurrencyEarned;
        finalCurrencyEarned = Mathf.RoundToInt(finalCurrencyEarned * multiplier);
        upgradeManager.currentCurrencyAmount += finalCurrencyEarned;
        PlayerPrefs.SetInt(upgradeManager.currencyAmountString, upgradeManager.currentCurrencyAmount);

        bonusText.text = string.Format("<color=#FFD400>x{0}</color>", multiplier);
        bonusShadowText.text = string.Format("x{0}", multiplier);
        bonusTransform.localPosition = bonusOriginalPos;
        bonusGroup.DOFade(1, 0.2f);
        bonusTransform.DOMoveY(currencyEarnedTransform.position.y, 0.3f).SetDelay(0.4f).SetEase(Ease.Linear);
        bonusGroup.DOFade(0, 0.15f).SetDelay(0.55f).SetEase(Ease.Linear).OnComplete(() =>
        {

            currencyEarnedText.text = currencyEarnedShadowText.text = "<sprite=0>" + finalCurrencyEarned;
            bonusTransform.localPosition = bonusOriginalPos;
            bonusText.text = string.Format("<color=#AEE458>x{0}</color>", multiplier);
            bonusShadowText.text = string.Format("x{0}", multiplier);
            currencyEarnedTransform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f).SetEase(library.bouncerCurve).OnComplete(() =>
            {
                retryText.DOFade(1, 0.2f).OnComplete(() =>
                {
                    isShowingRetry = true;
                });
                gameOverGroup.blocksRaycasts = true;
            });
        });
    }

    public void StartGame()
    {
        // Makes repeated calls harmless once a round is running.
        if (gameStarted) return;

        // SetUpdate(true) runs these fades on unscaled time, so they still play when
        // Time.timeScale is 0.
        menuGroup.DOFade(0, 0.2f).SetUpdate(true);

        bounceButtonGroup.blocksRaycasts = false;
        luckButtonGroup.blocksRaycasts = false;
        earningsButtonGroup.blocksRaycasts = false;
        boostPowerButtonGroup.blocksRaycasts = false;
        skinsButtonGroup.blocksRaycasts = false;

        Singleton<UpgradeManager>.Instance.DisableUpgradeButtons();

        inGameGroup.DOFade(1, 0.2f).SetDelay(0.3f).SetUpdate(true);
        // The boost multiplier is copied once per round, so upgrades bought later apply from the
        // next round.
        bouncee.extraBoostPower = Singleton<UpgradeManager>.Instance.currentBoostMultiplier;

        gameStarted = true;
    }

    #region Balloons
    public void RaiseBalloons()
    {
        // Rises linearly to local Y 90 over 60 s.
        balloonsTween = balloonGroupTrans.DOLocalMoveY(90, 60).SetEase(Ease.Linear);
    }

    public void StopBalloons()
    {
        balloonsTween.Kill();
        balloonGroupTrans.localPosition = Vector3.zero;
    }
    #endregion

    public void Retry()
    {
        // The flag is cleared at once, so a second tap during the fade cannot start another reset.
        if (!isShowingRetry) return;
        isShowingRetry = false;

        gameOverGroup.blocksRaycasts = false;
        rewardedGroup.blocksRaycasts = false;

        // Raycasts are turned off first so the result panel buttons cannot fire during the fade.
        bouncee.acelY = -0.5f;
        bouncer.circleFillTransform.localScale = Vector3.zero;

        // All resets happen inside the 0.3 s fade to black, so the player never sees objects jump.
        fadeImage.DOFade(1, 0.3f).OnComplete(() =>
        {
            bot.ResetBot();
            bouncee.ResetBouncee();
            cameraFollow.ResetCameraFollow();
            fakeRecordsGenerator.ResetFakeRecords();
            SoundManager.Instance.ResetSound();
            OnResetAssets?.Invoke();
            bonusTransform.localPosition = bonusOriginalPos;

            retryText.color = new Color(1, 1, 1, 0);
            heightShadowText.text = heightText.text = "0";
            currencyEarnedText.text = currencyEarnedShadowText.text = "<sprite=0>0";

            newRecordGroup.alpha = 0;
            gameOverGroup.alpha = 0;
            inGameGroup.alpha = 0;
            menuGroup.alpha = 1;
            rewardedGroup.alpha = 0;
            SkinManager.Instance.fade.DOFade(0, 0.3f);

            // SetupMenu below runs synchronously and sets Interval; this fade-out completes at
            // least 0.1 s later and sets InMenu, so the menu only takes input once the screen is
            // clear.
            fadeImage.DOFade(0, 0.3f).SetDelay(0.1f).OnComplete(() =>
            {
                bounceButtonGroup.blocksRaycasts = true;
                luckButtonGroup.blocksRaycasts = true;
                earningsButtonGroup.blocksRaycasts = true;
                boostPowerButtonGroup.blocksRaycasts = true;
                skinsButtonGroup.blocksRaycasts = true;
                Enum.GameState = GameState.InMenu;
            });

            SetupMenu();
        });
    }

    public void SkinBannerNewLocation()
    {
        // Example: a record of 150 with an adder of 50 places the banner at y = 200 (z = 4) and
        // saves 200 for the next load.
        int newPosition = currentHighscore + newSkinBannerYPositionAdder;

        bannerSkin.transform.position = new Vector3(0, newPosition, 4);
        PlayerPrefs.SetInt("NewSkinBannerYPosition", newPosition);
    }

    /// <summary>
    /// Pausing only stops audio; gameplay and tweens keep running.
    /// </summary>
    public void LockGame()
    {
        SoundManager.Instance.StopAudio();
    }

    public void UnlockGame()
    {
        SoundManager.Instance.PlayAudio();
    }

    /// <summary>
    /// Each key is read if present; otherwise a default is written so later loads find it. The
    /// banner default of -18 is stored but the banner transform is not moved. Bot percentages
    /// default to 50, 20 and 40. Without a saved highscore, currentHighscore keeps its value and
    /// the marker stays where it is.
    /// </summary>
    void LoadGameManagerData()
    {
        if (PlayerPrefs.HasKey("NewSkinBannerYPosition"))
        {
            newSkinBannerYPosition = PlayerPrefs.GetInt("NewSkinBannerYPosition");
            bannerSkin.transform.position = new Vector3(0, newSkinBannerYPosition, 4);
        }
        else
        {
            newSkinBannerYPosition = -18;
            PlayerPrefs.SetInt("NewSkinBannerYPosition", newSkinBannerYPosition);
        }

        if (PlayerPrefs.HasKey("BoostPercentage"))
        {
            bot.boostPercentage = PlayerPrefs.GetInt("BoostPercentage");
        }
        else
        {
            bot.boostPercentage = 50;
            PlayerPrefs.SetInt("BoostPercentage", bot.boostPercentage);
        }

        if (PlayerPrefs.HasKey("GoodPercentage"))
        {
            bot.goodPercentage = PlayerPrefs.GetInt("GoodPercentage");
        }
        else
        {
            bot.goodPercentage = 20;
            PlayerPrefs.SetInt("GoodPercentage", bot.goodPercentage);
        }

        if (PlayerPrefs.HasKey("GreatPercentage"))
        {
            bot.greatPercentage = PlayerPrefs.GetInt("GreatPercentage");
        }
        else
        {
            bot.greatPercentage = 40;
            PlayerPrefs.SetInt("GreatPercentage", bot.greatPercentage);
        }

        if (PlayerPrefs.HasKey(highsBoostString))
        {
            highBoostCount = PlayerPrefs.GetInt(highsBoostString);
            previousHighBoost = highBoostCount;
        }
        else
        {
            highBoostCount = 0;
            previousHighBoost = highBoostCount;
            PlayerPrefs.SetInt(highsBoostString, highBoostCount);
        }

        if (PlayerPrefs.HasKey(highscoreString))
        {
            currentHighscore = PlayerPrefs.GetInt(highscoreString);
            recordMarker.localPosition = new Vector3(-6, currentHighscore + 4.3f, 0);
        }
    }
}
