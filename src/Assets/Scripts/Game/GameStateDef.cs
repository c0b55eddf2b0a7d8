/// <summary>
/// 游戏状态
/// </summary>
public static class GameStateDef
{
    /// <summary>
    /// State identifiers share the GameState_ prefix, and each pairs with a scene name in SceneDef.
    /// </summary>
    public const string Login = "GameState_Login";
    public const string Main  = "GameState_Main";
    public const string Kupao  = "GameState_Kupao";
    public const string Task  = "GameState_Task";

}
