/// <summary>
/// 场景定义
/// </summary>
public static class SceneDef
{
    /// <summary>
    /// Lowercase scene name strings; every one except Start has a same-named state in GameStateDef.
    /// </summary>
    public const string Start       = "start";
    public const string Login       = "login";
    public const string Main        = "main";
    public const string Kupao       = "kupao";
    public const string Task        = "task";
}
