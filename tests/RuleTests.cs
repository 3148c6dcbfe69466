/*
 * Checks the rules under the jobs, one case at a time. Theories seed saves with Game.Menu, call a
 * manager method directly or press through Player.Do, and compare labels, fields and saved values.
 * Price and Effect map an upgrade kind to its price label and to the field holding its effect.
 * Several cases call Game.Restart to show that loading reaches the same numbers as buying.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Any kind other than bounce, luck or earnings falls through to the boost price label.
    /// </summary>
    static string Price(string kind)
    {
        var shop = UpgradeManager.Instance;
        return (kind == "bounce" ? shop.bouncePriceAmountText : kind == "luck" ? shop.luckPriceAmountText
            : kind == "earnings" ? shop.earningsPriceAmountText : shop.boostPowerPriceAmountText).text;
    }

    /// <summary>
    /// Same mapping for effects: bounce power, luck percent, earnings multiplier, and the boost
    /// multiplier for any other kind.
    /// </summary>
    static float Effect(string kind)
    {
        var shop = UpgradeManager.Instance;
        return kind == "bounce" ? Bouncer.Instance.bouncePowerMultiplier : kind == "luck" ? Bouncee.Instance.luckPercentage
            : kind == "earnings" ? shop.currentEarningsMultiplier : shop.currentBoostMultiplier;
    }

    // Price tables hold 10 entries, effect tables 11. Bought up to level 10, the next price is the
    // table's last; at 11 the last times the kind's multiplier, at 12 twice that; past level 11
    // the effect grows by the kind's adder. Buying and loading both round the extrapolated price up.
    [Theory]
    [InlineData("bounce", 9, 330, 1.9f)]
    [InlineData("bounce", 10, 429, 2f)]
    [InlineData("bounce", 11, 858, 2.2f)]
    [InlineData("luck", 9, 330, 27f)]
    [InlineData("luck", 10, 462, 30f)]
    [InlineData("luck", 11, 924, 30.5f)]
    [InlineData("earnings", 9, 330, 90f)]
    [InlineData("earnings", 10, 397, 100f)]
    [InlineData("earnings", 11, 793, 105f)]
    [InlineData("boost", 9, 360, 1.9f)]
    [InlineData("boost", 10, 540, 2f)]
    [InlineData("boost", 11, 1080, 2.15f)]
    public void UpgradePriceAndEffectInsideAndPastTheTables(string kind, int level, int price, float effect)
    {
        // Builds the save key from the kind, so "luck" becomes "Luck Level".
        string key = char.ToUpper(kind[0]) + kind.Substring(1) + " Level";
        // For bounce, luck and earnings the key repeats one of the level-2 entries. The saved
        // level+1 assertion shows the later entry wins. Level 2 on the other three keeps the boost
        // unlocked.
        Game.Menu("CurrencyAmount=5000", "Bounce Level=2", "Luck Level=2", "Earnings Level=2", key + "=" + level);
        Player.Do("buy " + kind);
        Assert.Equal(level + 1, Game.Saved(key));
        Assert.Equal("<sprite=0>" + price, Price(kind));
        Assert.Equal(effect, Effect(kind), 4);

        // After a restart the same price and effect come back, so loading recomputes them from the
        // saved level. For example, luck saved at 12 shows 924 again.
        Game.Restart();
        Engine.Run(2);
        Assert.Equal("<sprite=0>" + price, Price(kind));
        Assert.Equal(effect, Effect(kind), 4);
    }

    [Theory]
    [InlineData(1, 2, 2)]
    [InlineData(2, 1, 2)]
    [InlineData(2, 2, 1)]
    public void BoostStaysLockedUntilTheOtherThreePassLevelOne(int bounce, int luck, int earnings)
    {
        // Each row keeps one of the three at level 1, and that alone keeps the boost locked.
        Game.Menu("CurrencyAmount=100", "Bounce Level=" + bounce, "Luck Level=" + luck, "Earnings Level=" + earnings);
        var shop = UpgradeManager.Instance;
        Assert.Equal("LOCKED", shop.boostPowerPriceAmountText.text);
        Player.Do("buy boost");
        // A refused boost purchase leaves level 1, all 100 coins and Unlocked Boost at 0.
        Assert.Equal((1, 100, 0), (shop.currentBoostLevel, Game.Saved("CurrencyAmount"), Game.Saved("Unlocked Boost")));
        Assert.True(shop.lockBoostIcon.activeSelf);
        Assert.Equal(Library.Instance.grayButtonSprite, shop.boostPowerUpgradeImage.sprite);
    }

    // A run of 235.7 m with a combo of two boosts: 24 coins for the height, 30 for the combo.
    [Theory]
    [InlineData(1000, 5, 0, 1, 24)]
    [InlineData(1000, 5, 2, 1, 54)]
    [InlineData(100, 5, 2, 1, 76)]
    [InlineData(1000, 1, 2, 1, 76)]
    [InlineData(100, 1, 2, 1, 97)]
    [InlineData(100, 5, 2, 3, 91)]
    public void CoinsFollowTheRecordBonusAndTheEarningsPercent(int best, int bestCombo, int boosts, int earningsLevel, int coins)
    {
        Game.Menu("CurrencyAmount=5", "Highscore=" + best, "High Boost=" + bestCombo, "Earnings Level=" + earningsLevel);
        // The combo is set on the bar directly, and RegisterHighscore is called without a flight.
        BoostBar.Instance.boostCount = boosts;
        GameManager.Instance.RegisterHighscore(235.7f);
        // Row by row: a record beat (best 100) raises 54 to 76, and a combo beat (best 1) does the
        // same. Both together give 97. Earnings level 3 lifts 76 to 91.
        Assert.Equal(coins, GameManager.Instance.finalCurrencyEarned);
        Assert.Equal(5 + coins, Game.Saved("CurrencyAmount"));
        // The saved record keeps the whole metres, 235 from 235.7, only when it beats the old one.
        Assert.Equal(Math.Max(best, 235), Game.Saved("Highscore"));
        Assert.Equal(Math.Max(bestCombo, boosts), Game.Saved("High Boost"));
    }

    [Theory]
    [InlineData(2, 1, 2, true)]
    [InlineData(1, 1, 2, false)]
    [InlineData(2, 0, 2, false)]
    [InlineData(3, 1, 4, false)]
    public void SkinBannerComesEveryThreeUpgradesWhileASkinIsLocked(int count, int gotBanner, int unlocked, bool placed)
    {
        // Only the first row places the banner: the count reaches 3 with the last banner taken and
        // a skin still locked.
        Game.Menu("CurrencyAmount=10", "Highscore=40", "UpgradeCountToSkin=" + count, "PlayerGotBanner=" + gotBanner, "UnlockedSkinsQuantity=" + unlocked);
        Player.Do("buy bounce");
        // The count rises only while the last banner was taken and fewer than four skins are
        // unlocked.
        Assert.Equal(gotBanner == 1 && unlocked < 4 ? count + 1 : count, Game.Saved("UpgradeCountToSkin"));
        // Placing raises the next threshold from 3 to 6, moves the banner to 70 and clears
        // PlayerGotBanner.
        Assert.Equal(placed ? 6 : 3, Game.Saved("MinUpgradeCountToSkinBanner"));
        Assert.Equal(placed ? 70 : -18, Game.Saved("NewSkinBannerYPosition"));
        Assert.Equal(placed ? 0 : gotBanner, Game.Saved("PlayerGotBanner"));
        Assert.Equal(placed || gotBanner == 0, SkinBanner.Instance.spriteRenderer.enabled);
    }

    [Theory]
    [InlineData(50, false, 15, 35, "Good", 20, 40)]
    [InlineData(50, false, 20, 40, "Good", 20, 40)]
    [InlineData(90, false, 20, 35, "Great", 15, 40)]
    [InlineData(90, false, 3, 40, "Great", 0, 40)]
    [InlineData(100, false, 20, 40, "Perfect", 15, 35)]
    [InlineData(100, false, 0, 10, "Perfect", 0, 10)]
    [InlineData(100, true, 20, 40, "Lucky", 15, 35)]
    public void LaunchRatingMovesTheBotOddsWithinTheirBounds(int percent, bool lucky, int good, int great, string word, int newGood, int newGreat)
    {
        // Luck 100 or 0 forces or rules out a lucky launch, and Unlocked Boost=2 is seeded with
        // it.
        Game.Menu("GoodPercentage=" + good, "GreatPercentage=" + great, "Unlocked Boost=" + (lucky ? 2 : 0));
        var bouncee = Bouncee.Instance;
        var bot = Bot.Instance;
        bouncee.luckPercentage = lucky ? 100 : 0;
        bouncee.currentBouncePercentage = percent;
        bouncee.currentExtraBounce = 1.5f;
        bouncee.StartFly();
        Assert.Equal(word, AccuracyManager.Instance.accuracyText.text);
        // Launch speed is 15 times the extra bounce, times 1.1 when lucky: 22.5, or 24.75 when
        // lucky.
        Assert.Equal(15 * 1.5f * (lucky ? 1.1f : 1), bouncee.flyingVel, 3);
        // Good adds 5 to both odds, capped at 20 and 40. Great moves 5 from good to great, with
        // good floored at 0. Perfect takes 5 from both, floored at 0 and 10.
        Assert.Equal((newGood, newGreat), (bot.goodPercentage, bot.greatPercentage));
        // A lucky launch changes the bot's odds in memory but leaves the saved ones as seeded.
        Assert.Equal(lucky ? (good, great) : (newGood, newGreat), (Game.Saved("GoodPercentage"), Game.Saved("GreatPercentage")));
    }

    [Theory]
    [InlineData(2.5f, 80, 90, 1, false)]
    [InlineData(2.5f, 90, 90, 1, false)]
    [InlineData(1f, 25, 20, 0, true)]
    [InlineData(1f, 20, 20, 0, true)]
    [InlineData(0.05f, 50, 50, 0, false)]
    public void PlayerBoostsMoveTheBotBoostOddsWithinTheirBounds(float meter, int odds, int newOdds, int boosts, bool miss)
    {
        Game.Menu("Bounce Level=2", "Luck Level=2", "Earnings Level=2", "Boost Level=2", "Unlocked Boost=2", "BoostPercentage=" + odds);
        var bar = BoostBar.Instance;
        // The meter is forced visible and set, and Release is called directly.
        bar.isShowingBar = true;
        bar.slider.value = meter;
        bar.Release();
        // At 2.5 a boost is counted and the odds rise by 10, capped at 90. At 1 it is a Miss that
        // hides the meter and lowers them by 5, floored at 20. At 0.05 nothing changes.
        Assert.Equal(boosts, bar.boostCount);
        Assert.Equal(newOdds, Bot.Instance.boostPercentage);
        Assert.Equal(newOdds, Game.Saved("BoostPercentage"));
        Assert.Equal(miss, !bar.isShowingBar);
        Assert.Equal(miss ? "Miss" : "", AccuracyManager.Instance.accuracyText.text);
    }

    [Fact]
    public void BoostMetersGetFasterAndTheirMarkHigherUpToTheMaximum()
    {
        Game.Menu();
        var player = BoostBar.Instance;
        var bot = BoostBarBot.Instance;
        // Each ChangeDifficulty shortens the meter time by 0.05 down to 0.75 and raises the mark
        // by 0.0375 up to level 10. At step 4, for instance, time is 0.8 and the mark is 2.315.
        float[] times = { 0.95f, 0.9f, 0.85f, 0.8f, 0.75f, 0.75f };
        for (int step = 1; step <= 12; step++)
        {
            player.ChangeDifficulty();
            bot.ChangeDifficulty();
            float time = times[Math.Min(step, times.Length) - 1];
            float mark = Round(2.165f + 0.0375f * Math.Min(step, 10));
            Assert.Equal((time, mark, Math.Min(step, 10)), (Round(player.timeBar), Round(player.topMark.value), player.boostBarDifficulty));
            Assert.Equal((time, mark, Math.Min(step, 10)), (Round(bot.timeBar), Round(bot.topMark.value), bot.boostBarDifficulty));
            // The other boost meter's mark follows the same value.
            Assert.Equal(mark, Round(NewBoostBar.Instance.topMark.value));
        }
    }

    /// <summary>
    /// Rounds to four places so float sums compare equal.
    /// </summary>
    static float Round(float value) => (float)Math.Round(value, 4);

    [Fact]
    public void BoostMissHidesTheMeterThenShowsItReset()
    {
        Game.Menu("Bounce Level=10", "Luck Level=2", "Earnings Level=2", "Boost Level=2", "Unlocked Boost=2");
        var bar = BoostBar.Instance;
        Game.Launch();
        // Bounce level 10 flies long enough for two boost tries. The first one, at 2.5, moves the
        // meter to difficulty 1.
        Game.Until(() => bar.slider.value >= 2.5f, 3);
        Assert.Equal(1, Time.timeScale);
        Player.Do("down");
        Player.Do("up");
        Engine.Run(0.2f);
        Assert.Equal((0.95f, 2.2025f, 1), (Round(bar.timeBar), Round(bar.topMark.value), bar.boostBarDifficulty));

        // A press between 1 and 2 is a Miss. The count stays 1 and the meter stays hidden past 1.5
        // s.
        Game.Until(() => bar.slider.value > 1 && bar.slider.value < 2, 3);
        Player.Do("down");
        Player.Do("up");
        Assert.Equal("Miss", AccuracyManager.Instance.accuracyText.text);
        Assert.Equal(1, bar.boostCount);
        Assert.False(bar.isShowingBar);
        Engine.Run(1.5f);
        Assert.False(bar.isShowingBar);
        // By 2.2 s the meter shows again, reset to time 1, mark 2.165 and difficulty 0, while the
        // flight continues.
        Engine.Run(0.7f);
        Assert.True(bar.isShowingBar);
        Assert.Equal((1f, 2.165f, 0), (bar.timeBar, bar.topMark.value, bar.boostBarDifficulty));
        Assert.Equal(2.165f, NewBoostBar.Instance.topMark.value);
        Assert.Equal(GameState.Flying, Enum.GameState);
    }

    [Fact]
    public void WeakOrOverheldChargesAreMissesAndTheThirdShowsTheHint()
    {
        Game.Menu();
        var hint = TutorialManager.Instance.tutorialGroup.gameObject;
        // This launch is rated Miss, counts one miss and plays the miss sound.
        Game.Launch(45, 15);
        Engine.Run(0.5f);
        Assert.Equal("Miss", AccuracyManager.Instance.accuracyText.text);
        Assert.Equal(1, Bouncer.Instance.missTimes);
        Assert.Equal(SoundManager.Instance.miss, SoundManager.Instance.audioSource.lastOneShot);
        // Holding 1.4 s counts a miss before the release, as an overheld charge. The third miss
        // shows the hint and no flight starts.
        for (int miss = 2; miss <= 3; miss++)
        {
            Assert.False(hint.activeSelf);
            Game.Top();
            Player.Do("down");
            Engine.Run(1.4f);
            Assert.Equal(miss, Bouncer.Instance.missTimes);
            Player.Do("up");
        }
        Assert.True(hint.activeSelf);
        Assert.False(Bouncee.Instance.flew);
    }

    [Fact]
    public void SkinFilesGetDefaultsWhenMissingAndAreReadBackWithinTheUnlockedCount()
    {
        // Without skin files, defaults are written: the first two skins unlocked (2), the others
        // locked (0).
        Game.Menu();
        var skins = SkinManager.Instance.skins;
        Assert.Equal(new[] { 2, 2, 0, 0 }, skins.Select(s => s.locked));
        Assert.Equal(new[] { 0, 1, 70, 70 }, skins.Select(s => s.visualIndex));
        string robot = Path.Combine(Game.Folder, "2 Robot");
        string json = File.ReadAllText(robot);
        Assert.Contains("\"locked\":0", json);
        // The Robot file is edited to claim locked=2 and a different material.
        File.WriteAllText(robot, json.Replace("\"locked\":0", "\"locked\":2").Replace("\"materialIndex\":2", "\"materialIndex\":0"));

        // On reload the material index from the file is kept, but with only the default skins
        // unlocked Robot is locked again and the file rewritten.
        Game.Restart();
        var robotSkin = SkinManager.Instance.skins[2];
        Assert.Equal(0, robotSkin.materialIndex);
        Assert.Equal(0, robotSkin.locked);
        Assert.Contains("\"locked\":0", File.ReadAllText(robot));
    }
}
