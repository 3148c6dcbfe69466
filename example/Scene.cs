/*
 * Builds a fresh scene for the game's scripts, in one fixed order. Manager makes one object per
 * behaviour type and registers it by type, and Own gives each one its own transform, body and
 * animator. Then colliders, camera, markers and shared references are wired by hand before the
 * general Fill pass, because Fill skips every field that is already set, so anything wired earlier
 * wins. SetData then writes the tuning tables and SetScreen the starting visibility. Program.Start
 * calls Build after Engine.Unload and before the first frame step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene that the game's scripts expect to find: an object for each manager, their
/// owned and shared references, the colliders, the screen's starting state and the tuning data.
/// Plain leaves (texts, images, groups, sprites...) are made by reflection, each on an object
/// named after its owner and field, such as "GameManager.heightText".
/// </summary>
public static class Scene
{
    /// <summary>
    /// This is the number of FakeRecord markers built, and it also sizes the flag table
    /// (MarkerCount + 2 = 12 flags, one per user name).
    /// </summary>
    public const int MarkerCount = 10;
    /// <summary>
    /// All six boost sliders run from 0 to 3, and each top mark starts at 2.165 (about 72% of the
    /// range). NewBoostBar.ResetBar also puts its top mark back to 2.165, so the two values must
    /// stay equal.
    /// </summary>
    const float MarkMin = 0, MarkMax = 3, MarkValue = 2.165f;

    /// <summary>
    /// The registry is static and keyed by exact type. Fill hands a behaviour-typed field its
    /// manager only when the field's type is exactly a registered type.
    /// </summary>
    static readonly Dictionary<Type, MonoBehaviour> managers = new Dictionary<Type, MonoBehaviour>();

    public static void Build()
    {
        // The registry outlives a build, so clearing it drops the previous build's objects before
        // new ones register.
        managers.Clear();
        // GameManager and UpgradeManager come first, so that GameManager.Start loads the upgrades
        // before Bouncee, Bouncer and Bot read them in their Start.
        var gameManager = Manager<GameManager>();
        var upgradeManager = Manager<UpgradeManager>();
        var skinManager = Manager<SkinManager>();
        var skinBanner = Manager<SkinBanner>();
        var soundManager = Manager<SoundManager>();
        var tutorialManager = Manager<TutorialManager>();
        var accuracyManager = Manager<AccuracyManager>();
        Manager<AnalyticsManager>();
        var library = Manager<Library>();
        var boostBar = Manager<BoostBar>();
        var boostBarBot = Manager<BoostBarBot>();
        var newBoostBar = Manager<NewBoostBar>();
        var bouncee = Manager<Bouncee>();
        var bouncer = Manager<Bouncer>();
        var bot = Manager<Bot>();
        var cameraFollow = Manager<CameraFollow>();
        var generator = Manager<FakeRecordsGenerator>();
        Manager<LuckBar>();
        var saveScriptable = Manager<SaveScriptable>();

        // Owned parts: trans, body and animator are the object's own.
        foreach (var manager in managers.Values) Own(manager);
        // This is a solid unit cube centred half a unit up, so it spans y 0 to 1 and its bottom
        // sits at the object's origin. The bot below gets the same cube.
        Box(bouncee.gameObject, new Vector3(0, 0.5f, 0), Vector3.one, false);
        bouncee.gameObject.AddComponent<FakeRecordCollider>();
        Box(bot.gameObject, new Vector3(0, 0.5f, 0), Vector3.one, false);
        // The chained assignment freezes rotation on both bodies, keeping the cubes upright when
        // they hit things.
        bouncee.body.constraints = bot.body.constraints = RigidbodyConstraints.FreezeRotation;
        // The trampoline's trigger moves with the bouncer: its top sits a little under 1.41 at
        // rest, and it is wide and deep enough for the bot, which jumps at x -2.4 and z 40.
        bouncer.tag = "Trampoline";
        bouncer.trans.position = new Vector3(-2, 1, 0);
        // With the bouncer at (-2, 1, 0) and no scale, the trigger spans x -6 to 4, y -2.65 to
        // 1.35 and z -30 to 70. Its top is 1.35, and the bot's x -2.4 and z 40 fall inside.
        Box(bouncer.gameObject, new Vector3(1, -1.65f, 20), new Vector3(10, 4, 100), true);
        skinBanner.tag = "Skin Banner";
        // With the banner at the origin, this trigger spans x -6 to 6, y -2 to 2 and z -6 to -2.
        // The collider is also kept on the banner's boxCollider field.
        skinBanner.boxCollider = Box(skinBanner.gameObject, new Vector3(0, 0, -4), new Vector3(12, 4, 4), true);

        // A single camera is made here, and tutorialManager.mainCamera below points to the same
        // one.
        cameraFollow.cameraa = cameraFollow.gameObject.AddComponent<Camera>();
        cameraFollow.bounceeTrans = bouncee.trans;
        cameraFollow.trampolineTrans = bouncer.trans;
        tutorialManager.mainCamera = cameraFollow.cameraa;
        foreach (string name in new[] { "PSfast", "PSslow" })
        {
            var ps = new GameObject("CameraFollow." + name);
            ps.AddComponent<ParticleSystem>();
            ps.SetActive(false);
            // Both particle objects start inactive. The field is found by its name, so renaming
            // PSfast or PSslow makes GetField return null and Build throw.
            typeof(CameraFollow).GetField(name).SetValue(cameraFollow, ps);
        }

        // The array is set here, so the later Fill pass leaves it alone.
        generator.fakeRecords = new FakeRecord[MarkerCount];
        for (int i = 0; i < MarkerCount; i++)
        {
            var marker = new GameObject("FakeRecord " + (i + 1)).AddComponent<FakeRecord>();
            marker.tag = "Fake Record";
            marker.trans = marker.transform;
            // The box centre of -6.7 cancels this x of 6.7, so each marker's trigger is centred on
            // world x 0 while the object itself sits at 6.7. Every marker starts at y -100.
            marker.trans.position = new Vector3(6.7f, -100, 0);
            Box(marker.gameObject, new Vector3(-6.7f, 0, 0), new Vector3(6, 8, 4), true);
            marker.activeColor = new Color(1, 1, 1);
            marker.inactiveColor = new Color(0.5f, 0.5f, 0.5f);
            // Markers are not in the registry, but Fill still gives their behaviour-typed fields
            // the managers. Their other leaves become objects named like "FakeRecord 3.field".
            Fill(marker);
            generator.fakeRecords[i] = marker;
        }

        // Shared elements: where two scripts name one element, both get the same one.
        gameManager.bannerSkin = skinBanner.gameObject;
        // GameManager is filled early so that the screen button and menu group exist before the
        // next two lines share them.
        Fill(gameManager);
        tutorialManager.bounceTriggerImage = gameManager.screenButton;
        skinManager.menuGroup = gameManager.menuGroup;
        // BoostBar is filled early for the same reason: its hold-release group and thumb icon are
        // copied to the tutorial right after.
        Fill(boostBar);
        tutorialManager.holdReleaseGroup = boostBar.holdReleaseGroup;
        tutorialManager.thumbIcon = boostBar.thumbIcon;
        // Both fields now refer to one list, so the skins SetData adds are seen through either.
        saveScriptable.skinsSave = skinManager.skins;
        // This final pass fills whatever is still null on each manager. Anything set above stays
        // as it is, including repeat fills of GameManager and BoostBar.
        foreach (var manager in managers.Values) Fill(manager);

        // This runs after Fill, because SetData writes into sliders and other leaves that Fill
        // creates.
        SetData(library, skinManager, gameManager, upgradeManager, bouncee, bot, boostBar, boostBarBot, newBoostBar, cameraFollow);
        SetScreen(gameManager, skinManager, tutorialManager, boostBar, boostBarBot, newBoostBar, accuracyManager, soundManager);
    }

    static T Manager<T>() where T : MonoBehaviour
    {
        // The object is named after the type, and that name becomes the prefix of every leaf name
        // Fill makes for it.
        var manager = new GameObject(typeof(T).Name).AddComponent<T>();
        managers[typeof(T)] = manager;
        return manager;
    }

    /// <summary>
    /// Own runs before Fill, so trans, body and animator are already set and Fill makes no separate
    /// objects for them. A trans field typed RectTransform gets one added to the owner's own
    /// object.
    /// </summary>
    static void Own(MonoBehaviour owner)
    {
        foreach (var field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var go = owner.gameObject;
            if (field.Name == "trans")
                field.SetValue(owner, field.FieldType == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform);
            else if (field.Name == "body")
                field.SetValue(owner, go.AddComponent<Rigidbody>());
            else if (field.Name == "animator")
                field.SetValue(owner, go.AddComponent<Animator>());
        }
    }

    /// <summary>
    /// Returns the collider so a caller can also keep it in a field, as is done for the banner.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Fills each null public field: a scene behaviour's type gets that behaviour, a component a
    /// new object named after the owner and field, any other engine object a new instance.
    /// </summary>
    static void Fill(MonoBehaviour owner)
    {
        // Only public instance fields are filled, and fields of any other kind (lists, numbers,
        // strings) are never touched.
        foreach (var field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            if (field.GetValue(owner) != null) continue;
            string name = owner.gameObject.name + "." + field.Name;
            // The registry is checked first, so a field typed as a manager gets the scene's one
            // rather than a new component.
            if (managers.TryGetValue(type, out var manager))
                field.SetValue(owner, manager);
            else if (type == typeof(Transform))
                field.SetValue(owner, new GameObject(name).transform);
            else if (typeof(Component).IsAssignableFrom(type))
                field.SetValue(owner, new GameObject(name).AddComponent(type));
            else if (type == typeof(GameObject))
                field.SetValue(owner, new GameObject(name));
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = name;
                field.SetValue(owner, asset);
            }
        }
    }

    /// <summary>
    /// Keys are spaced evenly over time 0 to 1, so Curve(0, 1, 0) gives keys (0, 0), (0.5, 1) and
    /// (1, 0). It needs at least two values, because with one value the key time is 0/0.
    /// </summary>
    static AnimationCurve Curve(params float[] values) =>
        new AnimationCurve(values.Select((v, i) => new Keyframe(i / (float)(values.Length - 1), v)).ToArray());

    /// <summary>
    /// The table holds value(0) to value(length - 1). For example, Table(11, i =&gt; 1 + 0.1f * i)
    /// gives 1, 1.1, … up to 2.
    /// </summary>
    static T[] Table<T>(int length, Func<int, T> value) => Enumerable.Range(0, length).Select(value).ToArray();

    static void SetData(Library library, SkinManager skinManager, GameManager gameManager, UpgradeManager upgradeManager,
        Bouncee bouncee, Bot bot, BoostBar boostBar, BoostBarBot boostBarBot, NewBoostBar newBoostBar, CameraFollow cameraFollow)
    {
        library.bouncerCurve = Curve(0, 1, 0);
        library.luckyBlinkCurve = Curve(0, 1, 0, 1, 0);
        library.balloonSwayCurve = Curve(0, 1, 0);
        // This gives 12 sprites, "Flag 1" to "Flag 12", the same count as the user names below.
        library.countryFlags = Table(MarkerCount + 2, i => new Sprite { name = "Flag " + (i + 1) });
        library.userNames = new[] { "Ana", "Bruno", "Chloe", "Davi", "Emma", "Felipe", "Gabi", "Hugo", "Iris", "Joao", "Kai", "Lea" };
        library.missTextColor = new Color(0.9f, 0.2f, 0.2f);
        library.goodTextColor = new Color(1, 1, 1);
        library.greatTextColor = new Color(0.3f, 0.7f, 1);
        library.perfectTextColor = new Color(1, 0.85f, 0.1f);
        library.luckyGreenColor = new Color(0.4f, 0.9f, 0.3f);
        library.luckyPurpleColor = new Color(0.6f, 0.3f, 0.9f);
        library.impulseOrangeColor = new Color(1, 0.55f, 0.1f);
        library.blueFog = new Color(0.6f, 0.8f, 1);
        library.orangeFog = new Color(1, 0.7f, 0.5f);
        library.bluePlane = new Color(0.3f, 0.6f, 0.9f);
        library.orangePlane = new Color(0.9f, 0.5f, 0.3f);
        // Each effect table is one entry longer than its price table, since UpgradeManager reads
        // the effect at index Length of the price table once past the table.
        library.bouncePowerPerLevel = Table(11, i => 1 + 0.1f * i);
        library.bounceUpgradePricePerLevel = new[] { 10, 20, 35, 55, 80, 110, 150, 200, 260, 330 };
        library.luckPerLevel = Table(11, i => 3f * i);
        library.luckUpgradePricePerLevel = new[] { 10, 20, 35, 55, 80, 110, 150, 200, 260, 330 };
        library.earningsPerLevel = Table(11, i => 10f * i);
        library.earningsUpgradePricePerLevel = new[] { 10, 20, 35, 55, 80, 110, 150, 200, 260, 330 };
        library.boostPowerPerLevel = Table(11, i => 1 + 0.1f * i);
        library.boostPowerUpgradePricePerLevel = new[] { 15, 30, 50, 75, 105, 140, 180, 230, 290, 360 };

        string[] skinNames = { "Slim", "Fat", "Robot", "Astronaut" };
        for (int i = 0; i < skinNames.Length; i++)
        {
            var skin = ScriptableObject.CreateInstance<Skin>();
            skin.name = skin.skinName = skinNames[i];
            // Each skin's mesh and material index is i, the position at which its mesh and
            // material are added just below, so the three lists stay aligned.
            skin.meshIndex = skin.materialIndex = i;
            skinManager.skins.Add(skin);
            skinManager.skinsMesh.Add(new Mesh { name = skinNames[i] + " mesh" });
            skinManager.skinsMaterial.Add(new Material { name = skinNames[i] + " material" });
        }
        skinManager.animationNames.AddRange(new[] { "Dance", "Wave" });
        bouncee.animationsNames = new List<string> { "Flip", "Spin", "Twist" };
        bot.animationsNames = new List<string> { "Flip", "Spin", "Twist" };

        gameManager.balloonsTrans = Table(14, i => new GameObject("GameManager.balloon " + (i + 1)).transform);
        // There are 14 balloons, and ballonsMesh[i] is the renderer on balloonsTrans[i].
        gameManager.ballonsMesh = gameManager.balloonsTrans.Select(t => t.gameObject.AddComponent<MeshRenderer>()).ToArray();
        gameManager.newSkinBannerYPositionAdder = 30;
        upgradeManager.minUpgradeCountToSkinBannerAdder = 3;

        foreach (var slider in new[] { boostBar.slider, boostBar.topMark, boostBarBot.slider, boostBarBot.topMark, newBoostBar.slider, newBoostBar.topMark })
        {
            slider.minValue = MarkMin;
            slider.maxValue = MarkMax;
        }
        // Every top mark starts at MarkValue, inside the 0 to 3 range set just above.
        boostBar.topMark.value = boostBarBot.topMark.value = newBoostBar.topMark.value = MarkValue;
        boostBar.timeBar = boostBarBot.timeBar = 1;
        boostBar.boostDoneForTutorial = 2;
        boostBar.boostBarMaxDifficulty = boostBarBot.boostBarMaxDifficulty = 10;

        // This is the camera's starting pose: 7.5 up, 15 back, pitched down about 9.5 degrees.
        cameraFollow.trans.position = new Vector3(0, 7.5f, -15);
        cameraFollow.trans.eulerAngles = new Vector3(9.462f, 0, 0);
        cameraFollow.height = 2;
        cameraFollow.finalColor = new Color(0.1f, 0.1f, 0.3f);
        cameraFollow.finalColorFog = new Color(0.1f, 0.1f, 0.3f);
    }

    /// <summary>
    /// A hidden group also stops taking raycasts, so Player.Tap refuses any tap through it until
    /// something turns blocksRaycasts back on.
    /// </summary>
    static void Hide(params CanvasGroup[] groups)
    {
        foreach (var group in groups)
        {
            group.alpha = 0;
            group.blocksRaycasts = false;
        }
    }

    static void Clear(params Graphic[] graphics)
    {
        // Only alpha is zeroed and the colour is kept, so a later fade back in shows the original
        // colour.
        foreach (var graphic in graphics) graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0);
    }

    /// <summary>The screen as the scripts expect to find it: splash and menu shown, the rest hidden.</summary>
    static void SetScreen(GameManager gameManager, SkinManager skinManager, TutorialManager tutorialManager, BoostBar boostBar,
        BoostBarBot boostBarBot, NewBoostBar newBoostBar, AccuracyManager accuracyManager, SoundManager soundManager)
    {
        Hide(gameManager.inGameGroup, gameManager.gameOverGroup, gameManager.rewardedGroup, gameManager.newRecordGroup,
            gameManager.bonusGroup, gameManager.comboValueGroup, skinManager.menuSkinsGroup, skinManager.skinsGroup,
            skinManager.buttonsGroup, tutorialManager.tutorialGroup, tutorialManager.holdGroup, tutorialManager.missTextGroup,
            boostBar.holdReleaseGroup, boostBar.thumbIcon, boostBarBot.thumbIcon);
        // The tutorial group is deactivated as well as hidden.
        tutorialManager.tutorialGroup.gameObject.SetActive(false);
        // The upgrade and skins buttons take taps once the splash has faded.
        foreach (var group in new[] { gameManager.bounceButtonGroup, gameManager.luckButtonGroup, gameManager.earningsButtonGroup,
            gameManager.boostPowerButtonGroup, gameManager.skinsButtonGroup })
        {
            group.blocksRaycasts = false;
        }
        Clear(gameManager.fadeImage, skinManager.fade, boostBar.barImage, boostBar.topMarkImage, boostBarBot.barImage,
            boostBarBot.topMarkImage, newBoostBar.barImage, newBoostBar.topMarkImage, gameManager.retryText,
            accuracyManager.accuracyText, accuracyManager.accuracyShadowText, gameManager.impulseTxt,
            gameManager.impulseShadowTxt, skinManager.nameSkinText, skinManager.nameSkinTextShadow);
        // AccuracyManager.Start keeps the shadow text's colour as the shadow for its rating words,
        // so this black becomes their shadow. The zero alpha does not hide them, because FadeInOut
        // fades alpha up to 1 after the colour is set.
        accuracyManager.accuracyShadowText.color = new Color(0, 0, 0, 0);
        gameManager.impulseShadowTxt.color = new Color(0, 0, 0, 0);
        // The new-skin panel starts at zero scale.
        skinManager.newSkinTrans.localScale = Vector3.zero;
        skinManager.characterUnlockedGO.SetActive(false);

        // Ambience plays quietly at 0.2 volume. Both sources loop, so they keep playing for the
        // whole run.
        soundManager.ambience.volume = 0.2f;
        soundManager.ambience.loop = soundManager.music.loop = true;
        soundManager.ambience.Play();
        soundManager.music.Play();
    }
}
