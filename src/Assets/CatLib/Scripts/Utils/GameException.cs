using System;

/// <summary>
/// 游戏逻辑异常
/// </summary>
public class GameException : Exception
{
    public GameException()
    {
    }

    public GameException(string message) : base(message)
    {
    }

    public GameException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
