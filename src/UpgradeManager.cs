/*
 * Runs a four-track upgrade shop (bounce, luck, earnings, boost) that spends one persisted
 * currency balance. LoadUpgradeData reads levels, balance and banner counters from PlayerPrefs and
 * defaults each level to 1. Setup then derives every price, effect value and label from those
 * levels, so it has to run after loading. Each Buy method checks the balance, deducts the price,
 * raises one level, recomputes that track's next price and effect, saves to PlayerPrefs, and
 * pushes the effect to bouncer or bouncee where the track has one. It then calls
 * CheckUpgradeButtons, which recolors the buttons and may re-show the skin banner based on a
 * purchase counter.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeManager : Singleton<UpgradeManager> {
    [Header("External References")]
    [Space] 
    public Library library;
    /// <summary>
    /// Receives bouncePowerMultiplier whenever a bounce level is bought.
    /// </summary>
    public Bouncer bouncer;
    /// <summary>
    /// Receives luckPercentage on luck purchases and extraBoostPower on boost purchases.
    /// </summary>
    public Bouncee bouncee;
    
    /// <summary>
    /// Clickable images of the upgrade and skins buttons; the Enable/Disable methods toggle their
    /// raycastTarget so clicks are accepted or ignored.
    /// </summary>
    [Space]
    [Header("Upgrade UI")]
    public Image bounceImageButton;
    public Image luckImageButton;
    public Image earningsImageButton;
    public Image boostPowerImageButton;
    public Image skinsImageButton;
    
    /// <summary>
    /// Background images whose sprite CheckUpgradeButtons swaps between gray (unaffordable or
    /// locked) and the track's own color.
    /// </summary>
    [Space]
    public Image bounceUpgradeImage;
    public Image luckUpgradeImage;
    public Image earningsUpgradeImage;
    public Image boostPowerUpgradeImage;
    
    /// <summary>
    /// Every label has a shadow twin, and each update writes the same string to both so they stay
    /// in step; "&lt;sprite=0&gt;" is a TextMeshPro sprite tag drawn before the amount.
    /// </summary>
    [Space]
    public TextMeshProUGUI bouncePriceAmountShadowText;
    public TextMeshProUGUI bouncePriceAmountText;
    public TextMeshProUGUI luckPriceAmountShadowText;
    public TextMeshProUGUI luckPriceAmountText;
    public TextMeshProUGUI earningsPriceAmountShadowText;
    public TextMeshProUGUI earningsPriceAmountText;
    public TextMeshProUGUI boostPowerPriceAmountShadowText;
    public TextMeshProUGUI boostPowerPriceAmountText;

    [Space]
    public TextMeshProUGUI bounceLevelShadowText;
    public TextMeshProUGUI bounceLevelText;
    public TextMeshProUGUI luckLevelShadowText;
    public TextMeshProUGUI luckLevelText;
    public TextMeshProUGUI earningsLevelShadowText;
    public TextMeshProUGUI earningsLevelText;
    public TextMeshProUGUI boostPowerLevelShadowText;
    public TextMeshProUGUI boostPowerLevelText;
    
    [Space]
    public TextMeshProUGUI currencyAmountShadowText;
    public TextMeshProUGUI currencyAmountText;
    
    [Space]
    public GameObject bounceUpgradeObject;
    public GameObject luckUpgradeObject;
    public GameObject earningsAmountObject;
    public GameObject earningsUpgradeObject;
    public GameObject boostPowerUpgradeObject;
    /// <summary>
    /// Shown by CheckUpgradeButtons while bounce, luck or earnings is still at level 1 or below.
    /// </summary>
    public GameObject lockBoostIcon;

    [Space]
    [Header("Attributes")]
    public int currentCurrencyAmount;
    /// <summary>
    /// A 0 or 1 flag; CheckUnlockedBoost sets it to 1 once all four levels exceed 1, and nothing
    /// here clears it.
    /// </summary>
    public int unlockedBoost;
    /// <summary>
    /// Price of the next purchase on each track, not of the level already owned; recomputed by
    /// Setup and after each purchase on that track.
    /// </summary>
    public int currentBounceUpgradePrice;
    public int currentLuckUpgradePrice;
    public int currentEarningsUpgradePrice;
    public int currentBoostUpgradePrice;

    [Space]
    public int currentBounceLevel;
    public int currentLuckLevel;
    public int currentEarningsLevel;
    public int currentBoostLevel;
    [Space]
    public float currentBounceMultiplier = 0.5f;
    public float currentLuckPercentage;
    public float currentEarningsMultiplier = 1;
    public float currentBoostMultiplier = 1;

    [Space]
    public int upgradeCountToSkin;
    /// <summary>
    /// Count at which CheckUpgradeButtons shows the banner; it is 3 on a fresh save and grows by
    /// minUpgradeCountToSkinBannerAdder each time the banner is shown.
    /// </summary>
    public int minUpgradeCountToSkinBanner;
    public int minUpgradeCountToSkinBannerAdder;

    [Space]
    public float bounceAdderAfterLevel10 = .2f;
    public float luckAdderAfterLevel10 = 0.5f;
    public float earningsAdderAfterLevel10 = 5;
    public float boostPowerAdderAfterLevel10 = 0.15f;
    
    [Space]
    public float bouncePriceMultiplierAfterLevel10 = 1.3f;
    public float luckPriceMultiplierAfterLevel10 = 1.4f;
    public float earningsPriceMultiplierAfterLevel10 = 1.2f;
    public float boostPowerPriceMultiplierAfterLevel10 = 1.5f;

    [Space]
    private const string bounceLevelString = "Bounce Level";
    private const string luckLevelString = "Luck Level";
    private const string earningsLevelString = "Earnings Level";
    private const string boostPowerLevelString = "Boost Level";
    private const string unlockedBoostString = "Unlocked Boost";
    [HideInInspector] public string currencyAmountString = "CurrencyAmount";
    
    
    /// <summary>
    /// Buys one bounce level if the balance covers the price, otherwise returns with nothing
    /// changed. The next price and new bounce power come from the library tables before labels,
    /// PlayerPrefs and bouncer are updated.
    /// </summary>
    public void BuyBounceUpgrade() {
        if (currentCurrencyAmount < currentBounceUpgradePrice) return;
    
        Singleton<SoundManager>.Instance.Play("upgrade");
    
        currentCurrencyAmount -= currentBounceUpgradePrice; 
        currencyAmountText.text = currencyAmountShadowText.text = "<sprite=0>" + currentCurrencyAmount;
    
        currentBounceLevel += 1;
        // Only purchases made while playerGotBanner is 1 and some skins are still locked count
        // toward the next banner.
        if(Singleton<SkinBanner>.Instance.playerGotBanner == 1){
            if(Singleton<SkinManager>.Instance.unlockedSkinsQuantity < Singleton<SkinManager>.Instance.skins.Count){
                upgradeCountToSkin += 1;
                PlayerPrefs.SetInt("UpgradeCountToSkin", upgradeCountToSkin);
            }
        }
        
        // Runs after the level rises, so the unlock test sees the new level.
        CheckUnlockedBoost();

        // Levels past the end of the effect table; zero or negative while the level is still
        // inside it.
        var amountAfterMax = currentBounceLevel - library.bouncePowerPerLevel.Length;
        // With ten-entry tables, a last price of 500 and the default 1.3, reaching level 11 gives
        // amountAfterMax 1 and a price of ceil(500 × 1.3 × 2) = 1300; in the else branch the price
        // is the table entry at level - 1.
        if (currentBounceLevel > library.bouncePowerPerLevel.Length - 1) {
            currentBounceUpgradePrice = Mathf.CeilToInt(library.bounceUpgradePricePerLevel[library.bounceUpgradePricePerLevel.Length - 1] * bouncePriceMultiplierAfterLevel10 * (amountAfterMax + 1));
        }
        else {
            currentBounceUpgradePrice = library.bounceUpgradePricePerLevel[currentBounceLevel - 1];
        }

        float newBouncePowerMultiplier;
        // Past the effect table the loop adds bounceAdderAfterLevel10 once per extra level; inside
        // it the value is the entry at level - 1, so level 1 reads entry 0.
        if (currentBounceLevel > library.bouncePowerPerLevel.Length) {
            newBouncePowerMultiplier = library.bouncePowerPerLevel[library.bounceUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMax; i++) {
                newBouncePowerMultiplier += bounceAdderAfterLevel10;
            }
        }
        else {
            newBouncePowerMultiplier = library.bouncePowerPerLevel[currentBounceLevel - 1];
        }

        bouncePriceAmountText.text = bouncePriceAmountShadowText.text = "<sprite=0>" + currentBounceUpgradePrice;
        
        bounceLevelText.text = $"LVL {currentBounceLevel}";
        bounceLevelShadowText.text = $"LVL {currentBounceLevel}";
        
        // Both the new level and the reduced balance are written, so the next LoadUpgradeData
        // restores this purchase.
        PlayerPrefs.SetInt(bounceLevelString, currentBounceLevel);
        PlayerPrefs.SetInt(currencyAmountString, currentCurrencyAmount);
            
        currentBounceMultiplier = newBouncePowerMultiplier;
        bouncer.bouncePowerMultiplier = newBouncePowerMultiplier;
            
        // Refreshes every button because the lower balance may make other tracks unaffordable;
        // this call can also trigger the skin banner.
        CheckUpgradeButtons();
    
        // The null-conditional skips analytics when no AnalyticsManager instance exists; the event
        // carries the upgrade type and the new level.
        Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent($"UpgradeBought {UpgradeType.BouncePower}", null, new Dictionary<string, object>() {
            { "UpgradeType", UpgradeType.BouncePower },
            { "UpgradeLevel", currentBounceLevel}
        }, currentBounceLevel);
    }

    /// <summary>
    /// Same flow as BuyBounceUpgrade, using the luck tables, adder and price multiplier.
    /// </summary>
    public void BuyLuckUpgrade() {
        if (currentCurrencyAmount < currentLuckUpgradePrice) return;
        
        Singleton<SoundManager>.Instance.Play("upgrade");
        
        currentCurrencyAmount -= currentLuckUpgradePrice; 
        currencyAmountText.text = currencyAmountShadowText.text = "<sprite=0>" + currentCurrencyAmount;
        
        currentLuckLevel += 1;
        if(Singleton<SkinBanner>.Instance.playerGotBanner == 1){
            if(Singleton<SkinManager>.Instance.unlockedSkinsQuantity < Singleton<SkinManager>.Instance.skins.Count){
                upgradeCountToSkin += 1;
                PlayerPrefs.SetInt("UpgradeCountToSkin", upgradeCountToSkin);
            }
        }
        
        CheckUnlockedBoost();

        var amountAfterMax = currentLuckLevel - library.luckPerLevel.Length;
        if (currentLuckLevel > library.luckPerLevel.Length - 1) {
            currentLuckUpgradePrice = Mathf.CeilToInt(library.luckUpgradePricePerLevel[library.luckUpgradePricePerLevel.Length - 1] * luckPriceMultiplierAfterLevel10 * (amountAfterMax + 1));
        }
        else {
            currentLuckUpgradePrice = library.luckUpgradePricePerLevel[currentLuckLevel - 1];
        }

        float newLuckMultiplier;
        if (currentLuckLevel > library.luckPerLevel.Length) {
            newLuckMultiplier = library.luckPerLevel[library.luckUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMax; i++) {
                newLuckMultiplier += luckAdderAfterLevel10;
            }
        }
        else {
            newLuckMultiplier = library.luckPerLevel[currentLuckLevel - 1];
        }

        luckPriceAmountText.text = luckPriceAmountShadowText.text = "<sprite=0>" + currentLuckUpgradePrice;
        
        luckLevelText.text = $"LVL {currentLuckLevel}";
        luckLevelShadowText.text = $"LVL {currentLuckLevel}";
        
        PlayerPrefs.SetInt(luckLevelString, currentLuckLevel);
        PlayerPrefs.SetInt(currencyAmountString, currentCurrencyAmount);
        
        // The luck result is stored here and also handed to bouncee.
        currentLuckPercentage = newLuckMultiplier;
        bouncee.luckPercentage = newLuckMultiplier;
        
        CheckUpgradeButtons();
        
        Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent($"UpgradeBought {UpgradeType.Luck}", null, new Dictionary<string, object>() {
            { "UpgradeType", UpgradeType.Luck },
            { "UpgradeLevel", currentLuckLevel}
        }, currentLuckLevel);
    }

    /// <summary>
    /// Same flow for earnings, but the new value is kept only in currentEarningsMultiplier and no
    /// other object is updated here.
    /// </summary>
    public void BuyEarningsUpgrade() {
        if (currentCurrencyAmount < currentEarningsUpgradePrice) return;
        
        Singleton<SoundManager>.Instance.Play("upgrade");

        currentCurrencyAmount -= currentEarningsUpgradePrice;
        currencyAmountText.text = currencyAmountShadowText.text = "<sprite=0>" + currentCurrencyAmount;

        currentEarningsLevel += 1;
        if(Singleton<SkinBanner>.Instance.playerGotBanner == 1){
            if(Singleton<SkinManager>.Instance.unlockedSkinsQuantity < Singleton<SkinManager>.Instance.skins.Count){
                upgradeCountToSkin += 1;
                PlayerPrefs.SetInt("UpgradeCountToSkin", upgradeCountToSkin);
            }
        }
        
        CheckUnlockedBoost();

        var amountAfterMax = currentEarningsLevel - library.earningsPerLevel.Length;
        if (currentEarningsLevel > library.earningsPerLevel.Length - 1) {
            currentEarningsUpgradePrice = Mathf.CeilToInt(library.earningsUpgradePricePerLevel[library.earningsUpgradePricePerLevel.Length - 1] * earningsPriceMultiplierAfterLevel10 * (amountAfterMax + 1));
        }
        else {
            currentEarningsUpgradePrice = library.earningsUpgradePricePerLevel[currentEarningsLevel - 1];
        }

        float newEarningsAmount;
        if (currentEarningsLevel > library.earningsPerLevel.Length) {
            newEarningsAmount = library.earningsPerLevel[library.earningsUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMax; i++) {
                newEarningsAmount += earningsAdderAfterLevel10;
            }
        }
        else {
            newEarningsAmount = library.earningsPerLevel[currentEarningsLevel - 1];
        }

        earningsPriceAmountText.text = earningsPriceAmountShadowText.text = "<sprite=0>" + currentEarningsUpgradePrice;
        
        earningsLevelText.text = $"LVL {currentEarningsLevel}";
        earningsLevelShadowText.text = $"LVL {currentEarningsLevel}";

        PlayerPrefs.SetInt(earningsLevelString, currentEarningsLevel);
        PlayerPrefs.SetInt(currencyAmountString, currentCurrencyAmount);
        
        currentEarningsMultiplier = newEarningsAmount;

        CheckUpgradeButtons();
        
        Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent($"UpgradeBought {UpgradeType.Earnings}", null, new Dictionary<string, object>() {
            { "UpgradeType", UpgradeType.Earnings },
            { "UpgradeLevel", currentEarningsLevel}
        }, currentEarningsLevel);
    }
    
    /// <summary>
    /// Besides the price, a boost purchase needs bounce, earnings and luck all above level 1, which
    /// matches the lock CheckUpgradeButtons shows; failing any check returns before anything
    /// changes.
    /// </summary>
    public void BuyBoostUpgrade() {
        if (currentCurrencyAmount < currentBoostUpgradePrice) return;
        if (currentBounceLevel <= 1) return;
        if (currentEarningsLevel <= 1) return;
        if (currentLuckLevel <= 1) return;
        
        Singleton<SoundManager>.Instance.Play("upgrade");

        currentCurrencyAmount -= currentBoostUpgradePrice;
        currencyAmountText.text = currencyAmountShadowText.text = "<sprite=0>" + currentCurrencyAmount;
        
        currentBoostLevel += 1;
        if(Singleton<SkinBanner>.Instance.playerGotBanner == 1){
            if(Singleton<SkinManager>.Instance.unlockedSkinsQuantity < Singleton<SkinManager>.Instance.skins.Count){
                upgradeCountToSkin += 1;
                PlayerPrefs.SetInt("UpgradeCountToSkin", upgradeCountToSkin);
            }
        }

        CheckUnlockedBoost();

        var amountAfterMax = currentBoostLevel - library.boostPowerPerLevel.Length;
        if (currentBoostLevel > library.boostPowerPerLevel.Length - 1) {
            currentBoostUpgradePrice = Mathf.CeilToInt(library.boostPowerUpgradePricePerLevel[library.boostPowerUpgradePricePerLevel.Length - 1] * boostPowerPriceMultiplierAfterLevel10 * (amountAfterMax + 1));
        }
        else {
            currentBoostUpgradePrice = library.boostPowerUpgradePricePerLevel[currentBoostLevel - 1];
        }

        float newBoostPowerMultiplier;
        if (currentBoostLevel > library.boostPowerPerLevel.Length) {
            newBoostPowerMultiplier = library.boostPowerPerLevel[library.boostPowerUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMax; i++) {
                newBoostPowerMultiplier += boostPowerAdderAfterLevel10;
            }
        }
        else {
            newBoostPowerMultiplier = library.boostPowerPerLevel[currentBoostLevel - 1];
        }

        boostPowerPriceAmountText.text = boostPowerPriceAmountShadowText.text = "<sprite=0>" + currentBoostUpgradePrice;
        
        boostPowerLevelText.text = $"LVL {currentBoostLevel}";
        boostPowerLevelShadowText.text = $"LVL {currentBoostLevel}";
    
        PlayerPrefs.SetInt(boostPowerLevelString, currentBoostLevel);
        PlayerPrefs.SetInt(currencyAmountString, currentCurrencyAmount);
        
        currentBoostMultiplier = newBoostPowerMultiplier;
        // The boost value goes to bouncee as extra boost power.
        bouncee.extraBoostPower = newBoostPowerMultiplier;
                
        CheckUpgradeButtons();
        
        Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent($"UpgradeBought {UpgradeType.BoostPower}", null, new Dictionary<string, object>() {
            { "UpgradeType", UpgradeType.BoostPower },
            { "UpgradeLevel", currentBoostLevel}
        }, currentBoostLevel);
    }

    /// <summary>
    /// Latches unlockedBoost to 1 and saves it the first time all four levels exceed 1; once it is
    /// set, the early return skips the test.
    /// </summary>
    public void CheckUnlockedBoost() {
        if (unlockedBoost > 0) return;

        if (currentLuckLevel > 1 && currentEarningsLevel > 1 && currentBounceLevel > 1 && currentBoostLevel > 1) {
            unlockedBoost = 1;
            PlayerPrefs.SetInt(unlockedBoostString, unlockedBoost);
        }
    }
    
    /// <summary>
    /// Each track's button turns gray when the balance is below its price, otherwise it takes the
    /// track's color. Boost also stays gray and shows its lock icon while any other track is at
    /// level 1 or below.
    /// </summary>
    public void CheckUpgradeButtons() {
        if (currentCurrencyAmount < currentBounceUpgradePrice) 
            bounceUpgradeImage.sprite = library.grayButtonSprite;
        else 
            bounceUpgradeImage.sprite = library.redButtonSprite;
        
        if (currentCurrencyAmount < currentLuckUpgradePrice) 
            luckUpgradeImage.sprite = library.grayButtonSprite;
        else 
            luckUpgradeImage.sprite = library.blueButtonSprite;

        if (currentCurrencyAmount < currentEarningsUpgradePrice) 
            earningsUpgradeImage.sprite = library.grayButtonSprite;
        else 
            earningsUpgradeImage.sprite = library.greenButtonSprite;

        if (currentLuckLevel <= 1 || currentEarningsLevel <= 1 || currentBounceLevel <= 1) {
            lockBoostIcon.SetActive(true);
            boostPowerUpgradeImage.sprite = library.grayButtonSprite;
        }
        else {
            lockBoostIcon.SetActive(false);
            
            // Setup writes LOCKED into these labels while boost is locked, so the price is written
            // here; the first refresh after the lock lifts replaces that text.
            boostPowerPriceAmountText.text = boostPowerPriceAmountShadowText.text = "<sprite=0>" + currentBoostUpgradePrice;
            
            if (currentCurrencyAmount < currentBoostUpgradePrice)
                boostPowerUpgradeImage.sprite = library.grayButtonSprite;
            else
                boostPowerUpgradeImage.sprite = library.orangeButtonSprite;
        }
        
        
        // Once counted purchases reach the threshold and skins remain locked, playerGotBanner is
        // reset to 0, the threshold is raised and saved, and the banner is moved and shown. With
        // threshold 3 and an adder of 2, the banner appears at count 3 and next when the count
        // reaches 5.
        if(upgradeCountToSkin >= minUpgradeCountToSkinBanner && Singleton<SkinManager>.Instance.unlockedSkinsQuantity < Singleton<SkinManager>.Instance.skins.Count){
            Singleton<SkinBanner>.Instance.playerGotBanner = 0;
            PlayerPrefs.SetInt("PlayerGotBanner", Singleton<SkinBanner>.Instance.playerGotBanner);
            minUpgradeCountToSkinBanner += minUpgradeCountToSkinBannerAdder;
            PlayerPrefs.SetInt("MinUpgradeCountToSkinBanner", minUpgradeCountToSkinBanner);
            Singleton<GameManager>.Instance.SkinBannerNewLocation();
            Singleton<SkinBanner>.Instance.EnableBanner();
        }
    }
    
    /// <summary>
    /// Clearing raycastTarget makes these images ignore clicks while staying visible;
    /// EnableUpgradeButtons and DisableUpgradeButtons are exact opposites.
    /// </summary>
    public void EnableUpgradeButtons() {
        bounceImageButton.raycastTarget = true;
        luckImageButton.raycastTarget = true;
        earningsImageButton.raycastTarget = true;
        boostPowerImageButton.raycastTarget = true;
        skinsImageButton.raycastTarget = true;
    }

    public void DisableUpgradeButtons() {
        bounceImageButton.raycastTarget = false;
        luckImageButton.raycastTarget = false;
        earningsImageButton.raycastTarget = false;
        boostPowerImageButton.raycastTarget = false;
        skinsImageButton.raycastTarget = false;
    }

    /// <summary>
    /// Hides the four upgrade panels and the earnings amount together; ShowGameObjects reverses it.
    /// </summary>
    public void HideGameObjects() {
        bounceUpgradeObject.SetActive(false);
        luckUpgradeObject.SetActive(false);
        earningsUpgradeObject.SetActive(false);
        boostPowerUpgradeObject.SetActive(false);
        earningsAmountObject.SetActive(false);
    }

    public void ShowGameObjects() {
        bounceUpgradeObject.SetActive(true);
        luckUpgradeObject.SetActive(true);
        earningsUpgradeObject.SetActive(true);
        boostPowerUpgradeObject.SetActive(true);
        earningsAmountObject.SetActive(true);
    }
    
    /// <summary>
    /// Rebuilds all prices, effect values and labels from the loaded levels without charging
    /// anything. Every level has to be at least 1 because table entries are read at level - 1, and
    /// LoadUpgradeData sets 1 when no level is saved.
    /// </summary>
    public void Setup() {
        // CALCULATE the amount of level after reach max
        var amountAfterMaxBounce = currentBounceLevel - library.bouncePowerPerLevel.Length;
        var amountAfterMaxLuck = currentLuckLevel - library.luckPerLevel.Length;
        var amountAfterMaxEarnings = currentEarningsLevel - library.earningsPerLevel.Length;
        var amountAfterMaxBoost = currentBoostLevel - library.boostPowerPerLevel.Length;

        
        // GET the prices
        currentBounceUpgradePrice = currentBounceLevel > library.bounceUpgradePricePerLevel.Length ?
            Mathf.CeilToInt(library.bounceUpgradePricePerLevel[library.bounceUpgradePricePerLevel.Length - 1] *
                  bouncePriceMultiplierAfterLevel10 * (amountAfterMaxBounce + 1)) : 
            library.bounceUpgradePricePerLevel[currentBounceLevel - 1];

        // Here the table branch holds while the level is at most the price table's length; above
        // it the same linear formula applies, e.g. ten entries, level 12 and the default 1.4 give
        // ceil(last × 1.4 × 3) when the luck effect table also has ten entries.
        currentLuckUpgradePrice = currentLuckLevel > library.luckUpgradePricePerLevel.Length ?
            Mathf.CeilToInt(library.luckUpgradePricePerLevel[library.luckUpgradePricePerLevel.Length - 1] *
                luckPriceMultiplierAfterLevel10 * (amountAfterMaxLuck + 1)) : 
            library.luckUpgradePricePerLevel[currentLuckLevel - 1];

        currentEarningsUpgradePrice = currentEarningsLevel > library.earningsUpgradePricePerLevel.Length ?
            Mathf.CeilToInt(library.earningsUpgradePricePerLevel[library.earningsUpgradePricePerLevel.Length - 1] *
                earningsPriceMultiplierAfterLevel10 * (amountAfterMaxEarnings + 1)) : 
            library.earningsUpgradePricePerLevel[currentEarningsLevel - 1];
        
        
        currentBoostUpgradePrice = currentBoostLevel > library.boostPowerUpgradePricePerLevel.Length ?
            Mathf.CeilToInt(library.boostPowerUpgradePricePerLevel[library.boostPowerUpgradePricePerLevel.Length - 1] *
                  boostPowerPriceMultiplierAfterLevel10 * (amountAfterMaxBoost + 1)) : 
            library.boostPowerUpgradePricePerLevel[currentBoostLevel - 1];


        // GET the effect
        if (currentBounceLevel > library.bouncePowerPerLevel.Length) {
            // Effect values follow the same adders as the Buy methods but are only stored in this
            // class's fields here, not pushed to bouncer or bouncee.
            currentBounceMultiplier = library.bouncePowerPerLevel[library.bounceUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMaxBounce; i++) {
                currentBounceMultiplier += bounceAdderAfterLevel10;
            }
        }
        else {
            currentBounceMultiplier = library.bouncePowerPerLevel[currentBounceLevel - 1];
        }

        if (currentLuckLevel > library.luckPerLevel.Length) {
            currentLuckPercentage = library.luckPerLevel[library.luckUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMaxLuck; i++) {
                currentLuckPercentage += luckAdderAfterLevel10;
            }
        }
        else {
            currentLuckPercentage = library.luckPerLevel[currentLuckLevel - 1];
        }

        if (currentEarningsLevel > library.earningsPerLevel.Length) {
            currentEarningsMultiplier = library.earningsPerLevel[library.earningsUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMaxEarnings; i++) {
                currentEarningsMultiplier += earningsAdderAfterLevel10;
            }
        }
        else {
            currentEarningsMultiplier = library.earningsPerLevel[currentEarningsLevel - 1];
        }
        
        
        if (currentBoostLevel > library.boostPowerPerLevel.Length) {
            currentBoostMultiplier = library.boostPowerPerLevel[library.boostPowerUpgradePricePerLevel.Length];
            
            for (int i = 0; i < amountAfterMaxBoost; i++) {
                currentBoostMultiplier += boostPowerAdderAfterLevel10;
            }
        }
        else {
            currentBoostMultiplier = library.boostPowerPerLevel[currentBoostLevel - 1];
        }

        // UPDATE prices UI price
        bouncePriceAmountText.text = bouncePriceAmountShadowText.text = "<sprite=0>" + currentBounceUpgradePrice;
        luckPriceAmountText.text = luckPriceAmountShadowText.text = "<sprite=0>" + currentLuckUpgradePrice;
        earningsPriceAmountText.text = earningsPriceAmountShadowText.text = "<sprite=0>" + currentEarningsUpgradePrice;

        // While boost is locked the price labels read LOCKED, and CheckUpgradeButtons writes the
        // price once the lock lifts.
        if (currentLuckLevel <= 1 || currentEarningsLevel <= 1 || currentBounceLevel <= 1) {
            boostPowerPriceAmountText.text = "LOCKED";
            boostPowerPriceAmountShadowText.text = "LOCKED";
        }
        else {
            boostPowerPriceAmountText.text = boostPowerPriceAmountShadowText.text = "<sprite=0>" + currentBoostUpgradePrice;
        }
        
        currencyAmountText.text = currencyAmountShadowText.text = "<sprite=0>" + currentCurrencyAmount;

        bounceLevelText.text = "LVL " + currentBounceLevel;
        luckLevelText.text = "LVL " + currentLuckLevel;
        earningsLevelText.text = "LVL " + currentEarningsLevel;
        boostPowerLevelText.text = "LVL " + currentBoostLevel;
        
        bounceLevelShadowText.text = "LVL " + currentBounceLevel;
        luckLevelShadowText.text = "LVL " + currentLuckLevel;
        earningsLevelShadowText.text = "LVL " + currentEarningsLevel;
        boostPowerLevelShadowText.text = "LVL " + currentBoostLevel;
    }
    
    /// <summary>
    /// Reads each saved value, or writes its default when the key is missing so later loads find
    /// it. Levels start at 1; the balance, skin counter and boost flag start at 0; the banner
    /// threshold starts at 3.
    /// </summary>
    public void LoadUpgradeData() {
        if(PlayerPrefs.HasKey("UpgradeCountToSkin")){
            upgradeCountToSkin = PlayerPrefs.GetInt("UpgradeCountToSkin");
        }else{
            upgradeCountToSkin = 0;
            PlayerPrefs.SetInt("UpgradeCountToSkin", upgradeCountToSkin);
        }
        if(PlayerPrefs.HasKey("MinUpgradeCountToSkinBanner")){
            minUpgradeCountToSkinBanner = PlayerPrefs.GetInt("MinUpgradeCountToSkinBanner");
        }else{
            minUpgradeCountToSkinBanner = 3;
            PlayerPrefs.SetInt("MinUpgradeCountToSkinBanner", minUpgradeCountToSkinBanner);
        }
        if (PlayerPrefs.HasKey(bounceLevelString)) {
            currentBounceLevel = PlayerPrefs.GetInt(bounceLevelString);
        } else {
            currentBounceLevel = 1;
            PlayerPrefs.SetInt(bounceLevelString, 1);
        }
        
        if (PlayerPrefs.HasKey(luckLevelString)) {
            currentLuckLevel = PlayerPrefs.GetInt(luckLevelString);
        } else {
            currentLuckLevel = 1;
            PlayerPrefs.SetInt(luckLevelString, 1);
        }
        
        if (PlayerPrefs.HasKey(earningsLevelString)) {
            currentEarningsLevel = PlayerPrefs.GetInt(earningsLevelString);
        } else {
            currentEarningsLevel = 1;
            PlayerPrefs.SetInt(earningsLevelString, 1);
        }

        if (PlayerPrefs.HasKey(boostPowerLevelString)) {
            currentBoostLevel = PlayerPrefs.GetInt(boostPowerLevelString);
        } else {
            currentBoostLevel = 1;
            PlayerPrefs.SetInt(boostPowerLevelString, currentBoostLevel);
        }
        
        if (PlayerPrefs.HasKey(currencyAmountString)) {
            currentCurrencyAmount = PlayerPrefs.GetInt(currencyAmountString);
        }
        else {
            currentCurrencyAmount = 0;
            PlayerPrefs.SetInt(currencyAmountString, currentCurrencyAmount);
        }

        if (PlayerPrefs.HasKey(unlockedBoostString)) {
            unlockedBoost = PlayerPrefs.GetInt(unlockedBoostString);
        }
        else {
            unlockedBoost = 0;
            PlayerPrefs.SetInt(unlockedBoostString, 0);
        }
    }
}
