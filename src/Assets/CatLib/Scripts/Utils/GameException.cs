using System;

/// <summary>
/// 游戏逻辑异常
/// </summary>
public class GameException : Exception
{
}
