/*
 * Holds shared, inspector-assigned assets and tuning data behind a scene-wide singleton: animation
 * curves, button and flag sprites, user names, text and fog colors, and per-level tables for four
 * upgrades. It has no logic of its own; other code reads these fields through Instance.
 */
using UnityEngine;

public class Library : Singleton<Library>
{
    public AnimationCurve bouncerCurve;
    public AnimationCurve luckyBlinkCurve;
    public AnimationCurve balloonSwayCurve;

    [Space]
    public Sprite redButtonSprite;
    public Sprite blueButtonSprite;
    public Sprite greenButtonSprite;
    public Sprite orangeButtonSprite;
    public Sprite grayButtonSprite;

    [Space]
    public Sprite[] countryFlags;
    public string[] userNames;

    [Space]
    public Color missTextColor;
    public Color goodTextColor;
    public Color greatTextColor;
    public Color perfectTextColor;
    public Color luckyGreenColor;
    public Color luckyPurpleColor;
    public Color impulseOrangeColor;

    [Space]
    public Color blueFog;
    public Color orangeFog;
    public Color bluePlane;
    public Color orangePlane;

    [Space]
    public float[] bouncePowerPerLevel;
    public int[] bounceUpgradePricePerLevel;

    [Space]
    public float[] luckPerLevel;
    public int[] luckUpgradePricePerLevel;

    [Space]
    public float[] earningsPerLevel;
    public int[] earningsUpgradePricePerLevel;

    [Space]
    public float[] boostPowerPerLevel;
    public int[] boostPowerUpgradePricePerLevel;
}
