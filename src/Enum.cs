/// <summary>
/// Holds one global game state whose setter logs every assignment to the Unity console. It also
/// declares the state, accuracy and upgrade enums.
/// </summary>
public class Enum
{
    static GameState gameState;

    public static GameState GameState { get => gameState; set { gameState = value; UnityEngine.Debug.Log(gameState); } }
}

public enum GameState
{
    Interval,
    InMenu,
    Flying,
    InHighscore,
    InSkinsMenu
}

public enum AccuracyBounce
{
    Good,
    Great,
    Perfect
}

public enum UpgradeType
{
    BouncePower,
    Luck,
    Earnings,
    BoostPower
}
