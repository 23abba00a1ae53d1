using UnityEngine;

/// <summary>
/// The game's log: passes messages to Unity's console while EnableLog is on (config "debug_log" 1).
/// Its three methods are also the ComponentEngine log hooks (Control.InitComponentEngine).
/// </summary>
public class Debuger
{
    public static bool EnableLog = true;

    public static void Log(object message)
    {
        if (EnableLog)
        {
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message)
    {
        if (EnableLog)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogError(object message)
    {
        if (EnableLog)
        {
            Debug.LogError(message);
        }
    }
}
