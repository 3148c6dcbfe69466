/*
 * Plays each job through the running scene. A test seeds saved values as "Key=Value" strings with
 * Game.Start or Game.Menu, drives input with Player.Do and advances time with Engine.Run,
 * Engine.Step, Game.Frames or Game.Until, then checks the singletons' texts, materials and flags.
 * Saved values are read back with Game.Saved, so each job is judged both by what the screen shows
 * and by what was persisted. Manager instances are fetched only after the start call that builds
 * the scene state they are checked against.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test per job of shared/jobs.md, played through the scene as a user would.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartShowsSplashThenTheMenuFromTheSaves()
    {
        // Starts with saves but no menu yet: a returning player with 200 coins, a 150 m record, a
        // best combo of 2 and bounce and earnings already upgraded.
        Game.Start("FirstBounce=1", "CurrencyAmount=200", "Highscore=150", "High Boost=2", "Bounce Level=3", "Earnings Level=4");
        var game = GameManager.Instance;
        var shop = UpgradeManager.Instance;
        var library = Library.Instance;
        // Half a second in, the game is still in the Interval state of the splash, and the test
        // expects the shop to refuse a purchase there.
        Engine.Run(0.5f);
        Assert.Equal(GameState.Interval, Enum.GameState);
        Assert.False(Player.Do("buy bounce"));

        // Two seconds in, the menu shows. Luck was not seeded, so it reads level 1 with price 10.
        // Boost shows LOCKED because luck has not passed level 1.
        Engine.Run(1.5f);
        Assert.Equal(GameState.InMenu, Enum.GameState);
        Assert.Equal("<sprite=0>200", shop.currencyAmountText.text);
        Assert.Equal("LVL 3", shop.bounceLevelText.text);
        Assert.Equal("<sprite=0>35", shop.bouncePriceAmountText.text);
        Assert.Equal("LVL 1", shop.luckLevelText.text);
        Assert.Equal("<sprite=0>10", shop.luckPriceAmountText.text);
        Assert.Equal("<sprite=0>55", shop.earningsPriceAmountText.text);
        Assert.Equal("LOCKED", shop.boostPowerPriceAmountText.text);
        Assert.Equal("150 Meters", game.highscoreValueText.text);
        // The saved best combo of 2 is shown as 3X, one more than the stored value.
        Assert.Equal("3X", game.highBoostValueText.text);

        // The sky is either the morning or the afternoon texture. Plane colour and fog must follow
        // the same pick: blue with morning, orange otherwise.
        bool morning = game.skyMaterial.mainTexture == game.morningSky;
        Assert.True(morning || game.skyMaterial.mainTexture == game.afternoonSky);
        Assert.Equal(morning ? library.bluePlane : library.orangePlane, game.planeMaterial.color);
        Assert.Equal(morning ? library.blueFog : library.orangeFog, RenderSettings.fogColor);

        // Record markers placed for the menu must be active, lie between 20 and 2499 m and use
        // names from the library list.
        var markers = FakeRecordsGenerator.Instance.fakeRecords;
        Assert.All(markers, m =>
        {
            Assert.True(m.gameObject.activeSelf);
            Assert.InRange(m.trans.position.y, 20, 2499);
            Assert.Contains(m.userNameText.text, library.userNames);
        });
        // Names must be distinct. Null flags are dropped before the distinct count, so that count
        // matches the marker count only when every marker has a flag and no two share one.
        Assert.Equal(markers.Length, markers.Select(m => m.userNameText.text).Distinct().Count());
        Assert.Equal(markers.Length, markers.Select(m => m.flagSpriteRenderer.sprite).Where(s => s != null).Distinct().Count());
    }

    [Fact]
    public void FirstRunTutorialFreezesWithTheHintAndStartsOverAfterAMiss()
    {
        // No saves at all makes this a first run, which starts the tutorial.
        Game.Start();
        var tutorial = TutorialManager.Instance;
        // Holding for three seconds ends with time scale at 0, the tutorial freeze, and the test
        // expects the release to be refused while frozen.
        Player.Do("down");
        Engine.Run(3);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Player.Do("up"));
        // One frame step is taken before the hint is checked. The hint group is then fully shown
        // while the bot and the bounce upgrade button stay hidden.
        Engine.Step(Engine.FrameTime);
        Assert.True(tutorial.tutorialGroup.gameObject.activeSelf);
        Assert.Equal(1, tutorial.holdGroup.alpha);
        Assert.False(Bot.Instance.character.activeSelf);
        Assert.False(UpgradeManager.Instance.bounceUpgradeObject.activeSelf);

        // A 1.5 s hold is rated Miss, and the tutorial freezes again within 5 s. A miss therefore
        // starts the tutorial over instead of launching.
        Player.Do("down");
        Engine.Run(1.5f);
        Player.Do("up");
        Assert.Equal("Miss", AccuracyManager.Instance.accuracyText.text);
        Game.Until(() => Time.timeScale == 0, 5);

        // A 1 s hold is rated Perfect. It launches, stores FirstBounce=1 so the tutorial is not
        // repeated, and restores normal time.
        Player.Do("down");
        Engine.Run(1);
        Player.Do("up");
        Game.Until(() => Enum.GameState == GameState.Flying, 2);
        Assert.Equal("Perfect", AccuracyManager.Instance.accuracyText.text);
        Assert.Equal(1, Game.Saved("FirstBounce"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ChargeFillsTheCircleAndAWellTimedBounceLaunches()
    {
        // Game.Top is called before charging, and the test expects gameStarted to be set by then.
        Game.Menu();
        Game.Top();
        Assert.True(GameManager.Instance.gameStarted);
        Player.Do("down");
        // After 30 frames the circle fill is partway, between 0.2 and 0.8. A release at 63 frames
        // in total is rated Perfect, the same timing the bot test uses.
        Game.Frames(30);
        Assert.True(Bouncer.Instance.charging);
        Assert.InRange(Bouncer.Instance.circleFillTransform.localScale.x, 0.2f, 0.8f);
        Game.Frames(33);
        Player.Do("up");
        Game.Until(() => Enum.GameState == GameState.Flying, 2);
        Assert.Equal("Perfect", AccuracyManager.Instance.accuracyText.text);
    }

    [Fact]
    public void FlightCountsMetresAndChangesTheSkyUntilTheFall()
    {
        // Bounce level 40 gives a flight long enough to pass the 2500 m band.
        Game.Menu("Bounce Level=40");
        Game.Launch();
        Game.Until(() => Enum.GameState == GameState.Flying, 2);
        Engine.Run(1);
        var bouncee = Bouncee.Instance;
        var camera = CameraFollow.Instance;
        // During flight the height label mirrors currentHeight, and the camera keeps exactly
        // camera.height above the bouncee, checked to three decimals.
        Assert.Equal(bouncee.currentHeight + " Meters", bouncee.heightText.text);
        Assert.InRange(bouncee.currentHeight, 100, 2000);
        Assert.Equal(bouncee.trans.position.y + camera.height, camera.trans.position.y, 3);
        Assert.True(GameManager.Instance.balloonGroupTrans.position.y > 0);

        // Once the highscore state is reached, the run has passed 2500 m. Both particle systems
        // are on, fog ends at 3200 and its blue channel matches the camera's final colour.
        Game.Until(() => Enum.GameState == GameState.InHighscore, 30);
        float height = bouncee.currentHeight;
        Assert.True(height > 2500);
        Assert.True(camera.PSfast.activeSelf && camera.PSslow.activeSelf);
        Assert.Equal(3200, RenderSettings.fogEndDistance, 0);
        Assert.Equal(camera.finalColor.b, RenderSettings.fogColor.b, 3);
        // The markers now lie in the 2500 to 7999 m band. Each one below the final height shows
        // its inactive colour, the rest the active one, and at least one marker was passed.
        var markers = FakeRecordsGenerator.Instance.fakeRecords;
        Assert.All(markers, m => Assert.InRange(m.trans.position.y, 2500, 7999));
        Assert.Equal(markers.Length, markers.Select(m => m.userNameText.text).Distinct().Count());
        Assert.All(markers, m => Assert.Equal(m.trans.position.y < height ? m.inactiveColor : m.activeColor, m.bgSpriteRenderer.color));
        Assert.Contains(markers, m => m.trans.position.y < height);
    }

    [Fact]
    public void GameOverSavesTheRecordCountsTheCoinsThenRetryGoesBackToTheMenu()
    {
        // Bounce level 3 from a fresh save gives a short flight of 98 m.
        Game.Menu("Bounce Level=3");
        var game = GameManager.Instance;
        Game.Launch();
        // When the game-over group starts taking input the retry prompt is not yet shown. A retry
        // press brings it up, and the state is still InHighscore afterwards.
        Game.Until(() => game.gameOverGroup.blocksRaycasts);
        Assert.False(game.isShowingRetry);
        Player.Do("retry");
        Game.Until(() => game.isShowingRetry);
        Engine.Run(0.5f);
        Assert.Equal(GameState.InHighscore, Enum.GameState);

        // With no earlier record, 98 m is a new record. The 14 coins earned are shown and saved
        // along with the height.
        Assert.Equal("98", game.heightText.text);
        Assert.Equal("New Record", game.newRecordText.text);
        Assert.Equal("98", game.newRecordValueText.text);
        Assert.Equal("<sprite=0>14", game.currencyEarnedText.text);
        Assert.Equal(98, Game.Saved("Highscore"));
        Assert.Equal(14, Game.Saved("CurrencyAmount"));

        // A second retry returns to the menu within a second, with the menu group shown, the
        // game-over group hidden and the new record and coin total on display.
        Assert.True(Player.Do("retry"));
        Engine.Run(1);
        Assert.Equal(GameState.InMenu, Enum.GameState);
        Assert.Equal(1, game.menuGroup.alpha);
        Assert.Equal(0, game.gameOverGroup.alpha);
        Assert.Equal("98 Meters", game.highscoreValueText.text);
        Assert.Equal("<sprite=0>14", UpgradeManager.Instance.currencyAmountText.text);
        // flew is cleared on the way back, so the next launch can reach the Flying state again.
        Assert.False(Bouncee.Instance.flew);
        Assert.True(Player.Do("buy bounce"));
        Game.Launch();
        Game.Until(() => Enum.GameState == GameState.Flying, 2);
    }

    [Fact]
    public void BuyingUpgradesSpendsCoinsRaisesLevelsAndUnlocksTheBoost()
    {
        // Starts with 45 coins; the boost is locked, so buying it leaves the coins untouched.
        Game.Menu("CurrencyAmount=45");
        var shop = UpgradeManager.Instance;
        var library = Library.Instance;
        Assert.True(shop.lockBoostIcon.activeSelf);
        Player.Do("buy boost");
        Assert.Equal("<sprite=0>45", shop.currencyAmountText.text);

        // Bounce level 1 costs 10, leaving 35, and the next price of 20 is affordable, so the
        // button is red.
        Player.Do("buy bounce");
        Assert.Equal("<sprite=0>35", shop.currencyAmountText.text);
        Assert.Equal("LVL 2", shop.bounceLevelText.text);
        Assert.Equal("<sprite=0>20", shop.bouncePriceAmountText.text);
        Assert.Equal(library.redButtonSprite, shop.bounceUpgradeImage.sprite);
        // Luck and earnings at level 1 cost 10 each, leaving 15. With all three past level 1 the
        // boost unlocks at price 15. Bounce turns gray since 20 exceeds 15, while boost turns
        // orange since 15 fits.
        Player.Do("buy luck");
        Player.Do("buy earnings");
        Assert.False(shop.lockBoostIcon.activeSelf);
        Assert.Equal("<sprite=0>15", shop.boostPowerPriceAmountText.text);
        Assert.Equal(library.grayButtonSprite, shop.bounceUpgradeImage.sprite);
        Assert.Equal(library.orangeButtonSprite, shop.boostPowerUpgradeImage.sprite);

        // Buying the boost spends the last 15. Its next price of 30 is out of reach, so its button
        // turns gray. Unlocked Boost is saved as 1.
        Player.Do("buy boost");
        Assert.Equal("<sprite=0>0", shop.currencyAmountText.text);
        Assert.Equal("LVL 2", shop.boostPowerLevelText.text);
        Assert.Equal("<sprite=0>30", shop.boostPowerPriceAmountText.text);
        Assert.Equal(library.grayButtonSprite, shop.boostPowerUpgradeImage.sprite);
        Assert.Equal(new[] { 2, 2, 2, 2, 0, 1 }, new[] { "Bounce Level", "Luck Level", "Earnings Level", "Boost Level", "CurrencyAmount", "Unlocked Boost" }.Select(Game.Saved));

        // With 0 coins a luck purchase changes nothing: level and saved coins stay put.
        Player.Do("buy luck");
        Assert.Equal("LVL 2", shop.luckLevelText.text);
        Assert.Equal(0, Game.Saved("CurrencyAmount"));
    }

    [Fact]
    public void BoostTutorialPausesForEachBoostUntilEnoughAreDone()
    {
        // The boost is unlocked but its tutorial is pending, which Unlocked Boost=1 stands for in
        // these saves.
        Game.Menu("Bounce Level=2", "Luck Level=2", "Earnings Level=2", "Boost Level=2", "Unlocked Boost=1");
        var bar = BoostBar.Instance;
        Game.Launch();
        // Each of three boosts first freezes time. The meter difficulty equals the boosts already
        // done, and a press once the meter reaches 2.5 counts as a boost.
        for (int boost = 1; boost <= 3; boost++)
        {
            Game.Until(() => Time.timeScale == 0, 5);
            Assert.Equal(1, Game.Saved("Unlocked Boost"));
            Assert.Equal(boost - 1, bar.boostBarDifficulty);
            Game.Until(() => bar.slider.value >= 2.5f, 5);
            Assert.True(Player.Do("down"));
            Player.Do("up");
            Assert.True(Bouncee.Instance.isDoingBoost);
            Assert.Contains(Bouncee.Instance.animator.triggers.Last(), Bouncee.Instance.animationsNames);
            Assert.Equal(boost, bar.boostCount);
            // After boost n the impulse label reads x(n+1), and the pitch rises by 0.05 per boost,
            // for example 1.15 after the third.
            Assert.Equal("x" + (boost + 1), GameManager.Instance.impulseTxt.text);
            Assert.Equal(1 + 0.05f * boost, SoundManager.Instance.pitch.pitch, 3);
            Assert.Equal(1, Time.timeScale);
        }
        // After three boosts the tutorial is marked done with 2, and time keeps running
        // afterwards.
        Assert.Equal(2, Game.Saved("Unlocked Boost"));
        Engine.Run(1);
        Assert.NotEqual(0, Time.timeScale);
    }

    [Fact]
    public void BotJumpsBesideLaunchesWithThePlayerAndRollsItsBoosts()
    {
        // Unlocked Boost=2 skips the boost tutorial, and BoostPercentage=100 lets the bot boost.
        Game.Menu("Bounce Level=2", "Luck Level=2", "Earnings Level=2", "Boost Level=2", "Unlocked Boost=2", "BoostPercentage=100");
        var bot = Bot.Instance;
        var bouncee = Bouncee.Instance;
        Assert.True(bot.character.activeSelf);
        Game.Top();
        // After Game.Top the bot stands at x -2.4, level with the bouncee to three decimals.
        Assert.Equal(-2.4f, bot.trans.position.x);
        Assert.Equal(bouncee.trans.position.y, bot.trans.position.y, 3);

        Player.Do("down");
        Game.Frames(63);
        Player.Do("up");
        Game.Until(() => bot.flew, 2);
        // The bot's extra bounce falls between 0.5 × 1.8 × 1.1 = 0.99 and 1.8 × 1.1 = 1.98.
        Assert.InRange(bot.currentExtraBounce, 0.5f * 1.8f * 1.1f, 1.8f * 1.1f);
        // The Perfect launch leaves the saved bot odds at 15 and 35.
        Assert.Equal(15, Game.Saved("GoodPercentage"));
        Assert.Equal(35, Game.Saved("GreatPercentage"));

        Game.Until(() => BoostBarBot.Instance.boostCount > 0, 3);
        Assert.True(bot.internalBoostCount > 0);
        Game.Until(() => Enum.GameState == GameState.InHighscore, 10);
        Assert.True(bot.currentHeight > 0);
    }

    [Fact]
    public void SkinBannerAfterThreeUpgradesUnlocksTheNextSkinWhenFlownThrough()
    {
        // UpgradeCountToSkin=2 makes the next purchase the third, which places the skin banner;
        // with a 40 m record it goes to 70 m.
        Game.Menu("CurrencyAmount=10", "Highscore=40", "UpgradeCountToSkin=2");
        var banner = SkinBanner.Instance;
        var skins = SkinManager.Instance;
        Assert.False(banner.spriteRenderer.enabled);
        Player.Do("buy bounce");
        Assert.True(banner.spriteRenderer.enabled && banner.boxCollider.enabled);
        Assert.Equal(70, banner.transform.position.y);
        Assert.Equal(70, Game.Saved("NewSkinBannerYPosition"));

        // Flying through the banner opens the skin screen with the third skin, Robot, unlocked.
        // The coins label stays empty until the player leaves that screen.
        Game.Launch();
        Game.Until(() => skins.skinsGroup.blocksRaycasts, 15);
        Assert.Equal(3, skins.unlockedSkinsQuantity);
        Assert.Equal("Robot", skins.nameSkinText.text);
        Assert.Equal("", GameManager.Instance.currencyEarnedText.text);
        // Selecting wears skin index 2 at once. After the retry screen the earned coins are shown,
        // and the banner is recorded as taken.
        Assert.True(Player.Do("select"));
        Assert.Equal(2, Game.Saved("CurrentSkinIndex"));
        Assert.Equal(skins.skinsMesh[2], skins.bounceeSkinnedMeshRenderer.sharedMesh);
        Game.Until(() => GameManager.Instance.isShowingRetry, 10);
        Assert.Equal("<sprite=0>" + GameManager.Instance.finalCurrencyEarned, GameManager.Instance.currencyEarnedText.text);
        Assert.Equal(1, Game.Saved("PlayerGotBanner"));
    }

    [Fact]
    public void SkinsMenuBrowsesWithNamesAndWearsOnlyUnlockedSkins()
    {
        // Three skins are unlocked, so the fourth, Astronaut, is shown with the locked material.
        Game.Menu("UnlockedSkinsQuantity=3");
        var skins = SkinManager.Instance;
        Assert.True(Player.Do("skins"));
        Assert.Equal(GameState.InSkinsMenu, Enum.GameState);
        // Browsing starts at index 0, Slim. Left is refused at the first skin, and each right
        // press moves one skin.
        Assert.Equal("Slim", skins.skinNameText.text);
        Assert.False(Player.Do("left"));
        Player.Do("right");
        Assert.Equal("Chubby", skins.skinNameText.text);
        Player.Do("right");
        Player.Do("right");
        Assert.Equal("Astronaut", skins.skinNameText.text);
        Assert.Equal(skins.lockedSkinMaterial, skins.bounceeSkinnedMeshRenderer.material);
        // Selecting a locked skin keeps the menu open and leaves the saved index at 0.
        Player.Do("select");
        Assert.Equal(GameState.InSkinsMenu, Enum.GameState);
        Assert.Equal(0, Game.Saved("CurrentSkinIndex"));

        Player.Do("left");
        Assert.Equal("Robot", skins.skinNameText.text);
        // Selecting Robot saves index 2, closes the menu and dresses the bouncee. The bouncer gets
        // index 0 or 1, and the bot wears mesh 3.
        Player.Do("select");
        Assert.Equal(2, Game.Saved("CurrentSkinIndex"));
        Assert.False(skins.menuSkinsGroup.blocksRaycasts);
        Assert.Equal(skins.skinsMesh[2], skins.bounceeSkinnedMeshRenderer.sharedMesh);
        Assert.InRange(Game.Saved("BouncerSkinIndex"), 0, 1);
        Assert.Equal(skins.skinsMesh[3], skins.botSkinnedMeshRenderer.sharedMesh);
        Engine.Run(1);
        Assert.Equal(GameState.InMenu, Enum.GameState);

        // Reopening starts at the worn skin. Browsing away and backing out leaves the worn index
        // and mesh as they were.
        Player.Do("skins");
        Assert.Equal("Robot", skins.skinNameText.text);
        Player.Do("left");
        Player.Do("back");
        Assert.Equal(2, skins.currentSkinIndex);
        Assert.Equal(skins.skinsMesh[2], skins.bounceeSkinnedMeshRenderer.sharedMesh);
    }

    [Fact]
    public void RewardedAdMutesTheSoundThenPaysTheRunTwice()
    {
        Game.Menu();
        var game = GameManager.Instance;
        var sound = SoundManager.Instance;
        // The ad is refused in the menu and accepted only after a flight, here one that earned 10
        // coins.
        Assert.False(Player.Do("ad"));
        Game.Fly();
        Assert.Equal(10, Game.Saved("CurrencyAmount"));
        Assert.True(Player.Do("ad"));
        // While the ad plays, music and ambience are muted and the rewarded group stops taking
        // input.
        Assert.True(sound.music.mute && sound.ambience.mute);
        Assert.False(game.rewardedGroup.blocksRaycasts);

        // The reward unmutes the sound and pays the run a second time, from 10 to 20 saved coins,
        // and the bonus text shows x2.
        Player.Do("reward 2");
        Assert.False(sound.music.mute || sound.ambience.mute);
        Assert.Equal(20, Game.Saved("CurrencyAmount"));
        Assert.Contains("x2", game.bonusText.text);
        Game.Until(() => game.isShowingRetry);
        Assert.Equal("<sprite=0>20", game.currencyEarnedText.text);
    }

    [Fact]
    public void SavesSurviveARestart()
    {
        // 30 coins and UpgradeCountToSkin=2: one bounce purchase both levels up and places the
        // banner. Skin 1 is then worn before flying through it.
        Game.Menu("CurrencyAmount=30", "UpgradeCountToSkin=2");
        Player.Do("buy bounce");
        Player.Do("skins");
        Player.Do("right");
        Player.Do("select");
        Engine.Run(1);
        Game.Launch();
        Game.Until(() => SkinManager.Instance.skinsGroup.blocksRaycasts, 15);
        Player.Do("back");
        Game.Until(() => GameManager.Instance.isShowingRetry);
        int coins = Game.Saved("CurrencyAmount");
        int height = Game.Saved("Highscore");

        // Game.Restart reloads everything from the save folder, and every value below comes back
        // from disk.
        Game.Restart();
        Engine.Run(2);
        var shop = UpgradeManager.Instance;
        var skins = SkinManager.Instance;
        Assert.Equal("LVL 2", shop.bounceLevelText.text);
        Assert.Equal("<sprite=0>" + coins, shop.currencyAmountText.text);
        Assert.Equal(height + " Meters", GameManager.Instance.highscoreValueText.text);
        // The bot odds of 15 and 35 were saved by the launch rating and come back on load.
        Assert.Equal((15, 35), (Bot.Instance.goodPercentage, Bot.Instance.greatPercentage));
        Assert.Equal(3, skins.unlockedSkinsQuantity);
        Assert.Equal(1, skins.currentSkinIndex);
        Assert.True(skins.bounceeFatGuy.activeSelf);
        Assert.False(skins.bounceeSlimGuy.activeSelf);
        // An unlocked skin is stored with locked=2, both in memory and in the Robot file.
        Assert.Equal(2, skins.skins[2].locked);
        Assert.False(SkinBanner.Instance.spriteRenderer.enabled);
        // The folder holds PlayerPrefs.json and exactly one file per skin, named by index and
        // name.
        Assert.Equal(new[] { "0 Slim", "1 Fat", "2 Robot", "3 Astronaut" }, Directory.GetFiles(Game.Folder).Select(Path.GetFileName).Where(f => f != "PlayerPrefs.json").OrderBy(f => f));
        Assert.Contains("\"locked\":2", File.ReadAllText(Path.Combine(Game.Folder, "2 Robot")));
    }

    [Theory]
    [InlineData("fr-FR", "0 Mètres", "Mince")]
    [InlineData("en-US", "0 Meters", "Slim")]
    public void LanguageFollowsTheDevice(string culture, string highscore, string skinName)
    {
        // The UI culture is process-wide, so it is restored in finally to keep other tests on
        // their own culture.
        var before = CultureInfo.CurrentUICulture;
        try
        {
            // The culture is set before Game.Menu, so the logo, the metres label and the skin
            // names are picked from it.
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            Game.Menu();
            var game = GameManager.Instance;
            Assert.Equal(culture == "fr-FR" ? game.frenchLogo : game.englishLogo, game.logo.sprite);
            Assert.Equal(highscore, game.highscoreValueText.text);
            Player.Do("skins");
            Assert.Equal(skinName, SkinManager.Instance.skinNameText.text);
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
        }
    }

    [Fact]
    public void MultiKeyDictionaryReadsMakeInnerMapsButContainsKeyDoesNot()
    {
        // A read through the single-key indexer creates and stores an empty inner map. ContainsKey
        // never adds one.
        var map = new MultiKeyDictionary<string, int, string>();
        Assert.False(map.ContainsKey("a", 1));
        Assert.False(map.ContainsKey("a"));
        // After that read, "a" exists with no entries, so one outer entry is counted even before
        // "one" is stored.
        Assert.Empty(map["a"]);
        Assert.True(map.ContainsKey("a"));
        map["a"][1] = "one";
        Assert.True(map.ContainsKey("a", 1));
        Assert.False(map.ContainsKey("a", 2));
        Assert.Equal("one", map["a"][1]);
        Assert.Single(map);
    }
}
