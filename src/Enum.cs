public class Enum
{
    static GameState gameState;

    /// <summary>
    /// Every state change is logged.
    /// </summary>
    public static GameState GameState { get => gameState; set { gameState = value; UnityEngine.Debug.Log(gameState); } }
}
