using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: unloads, sets the save folder (the argument, else ./save), builds the scene, then
/// plays the commands read from standard input, one a line, until quit or the end of input. After
/// each command it prints each text and slider that changed on the screen.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "save");
        var screen = new Screen();
        Print(screen.Changes());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") continue;
            if (!Player.Do(line)) Console.WriteLine("(nothing takes: " + line.Trim() + ")");
            Print(screen.Changes());
        }
    }

    /// <summary>A new start on that save folder: the scene is built and its first frame runs.</summary>
    public static void Start(string saveFolder)
    {
        Engine.Unload();
        Application.persistentDataPath = saveFolder;
        Scene.Build();
        Engine.Step(Engine.FrameTime);
    }

    static void Print(IEnumerable<string> lines)
    {
        foreach (string line in lines) Console.WriteLine(line);
    }
}

/// <summary>Remembers what the texts and sliders showed, and tells what changed since.</summary>
public class Screen
{
    readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();

    public List<string> Changes()
    {
        var changes = new List<string>();
        foreach (var component in Engine.Objects.SelectMany(o => new Component[] { o.GetComponent<TMP_Text>(), o.GetComponent<Slider>() }))
        {
            string value = component is TMP_Text text ? text.text
                : component is Slider slider ? slider.value.ToString("0.###", CultureInfo.InvariantCulture) : null;
            if (value == null || (shown.TryGetValue(component, out string before) ? before : "") == value) continue;
            shown[component] = value;
            changes.Add(component.name + ": " + value);
        }
        return changes;
    }
}

/// <summary>
/// Turns the typed commands into what the user does: taps reach a button only while its image
/// takes raycasts and its group blocks them, as the EventSystem would let them.
/// </summary>
public static class Player
{
    public static bool Do(string command)
    {
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var game = GameManager.Instance;
        var upgrades = UpgradeManager.Instance;
        var skins = SkinManager.Instance;
        switch (words[0])
        {
            case "down":
                Input.touchCount = 1;
                bool down = Tap(game.screenButton, null, game.ScreenButtonDownAction);
                return Tap(game.screenBoostButton, null, game.ScreenButtonBoostDownAction) || down;
            case "up":
                Input.touchCount = 0;
                return Tap(game.screenButton, null, game.ScreenButtonUpAction);
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            case "buy":
                switch (words.ElementAtOrDefault(1))
                {
                    case "bounce": return Tap(upgrades.bounceImageButton, game.bounceButtonGroup, upgrades.BuyBounceUpgrade);
                    case "luck": return Tap(upgrades.luckImageButton, game.luckButtonGroup, upgrades.BuyLuckUpgrade);
                    case "earnings": return Tap(upgrades.earningsImageButton, game.earningsButtonGroup, upgrades.BuyEarningsUpgrade);
                    case "boost": return Tap(upgrades.boostPowerImageButton, game.boostPowerButtonGroup, upgrades.BuyBoostUpgrade);
                    default: return false;
                }
            case "skins":
                return Tap(upgrades.skinsImageButton, game.skinsButtonGroup, skins.SkinsMenuOpen);
            case "left":
                return skins.arrowLeftGo.activeSelf && Tap(null, skins.menuSkinsGroup, () => skins.ChangeSkin("Left"));
            case "right":
                return skins.arrowRightGo.activeSelf && Tap(null, skins.menuSkinsGroup, () => skins.ChangeSkin("Right"));
            case "select":
                return Tap(skins.selectButtonImage, skins.menuSkinsGroup, skins.SelectSkin);
            case "back":
                return Tap(null, skins.menuSkinsGroup, skins.SkinsMenuClose);
            case "retry":
                return Tap(game.gameOverImage, game.gameOverGroup, game.Retry);
            case "ad":
                // The rewarded-ad button sits on the game-over screen.
                return Tap(null, game.gameOverGroup, game.ShowRewardedAd);
            case "reward":
                // The ad service (a stand-in here) reports the ad watched.
                game.WatchedRewardedAds(float.Parse(words[1], CultureInfo.InvariantCulture));
                return true;
            default:
                return false;
        }
    }

    static bool Tap(Graphic image, CanvasGroup group, Action action)
    {
        if (image != null && !image.raycastTarget || group != null && !group.blocksRaycasts) return false;
        action();
        return true;
    }
}
