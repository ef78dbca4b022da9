using UnityEngine;

/// <summary>
/// The game's own log, handed on to Debug; the global name wins over UnityEngine.Logger.
/// </summary>
public static class Logger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
