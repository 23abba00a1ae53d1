using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-game log console, added when config "debug_log" is 1: keeps the last lines of Unity's log
/// and shows them over the game.
/// </summary>
public class UnityGuiConsole : MonoBehaviour
{
    const int MAX_LINES = 30;

    readonly List<string> lines = new List<string>();
    GUIStyle style;

    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void HandleLog(string message, string stackTrace, LogType type)
    {
        lines.Add(type == LogType.Log ? message : type + ": " + message);
        if (lines.Count > MAX_LINES)
        {
            lines.RemoveAt(0);
        }
    }

    void OnGUI()
    {
        if (style == null)
        {
            style = new GUIStyle();
            style.fontSize = CommonFont.Size16;
            style.wordWrap = true;
            style.normal.textColor = Color.white;
        }
        GUI.Label(new Rect(10f, 40f, Screen.width - 20f, Screen.height - 50f), string.Join("\n", lines.ToArray()), style);
    }
}
