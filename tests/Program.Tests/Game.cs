using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Starts the game as stubs/Host does, in a fresh world. The game keeps its state in statics, which a real restart
/// clears: the game's own (global namespace) go back to the values they had before the first start (collections that were empty are emptied).
/// </summary>
public static class Game
{
    static List<(FieldInfo field, object value, MethodInfo clear)> initial;

    public static string FreshDataPath()
    {
        string dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        EngineHost.Reset();
        return dir;
    }

    /// <summary>Boots the game and runs it to the licence check, which refuses.</summary>
    public static Control Start()
    {
        Restart();
        Control control = Host.Boot();
        EngineHost.RunUntil(() => Control.gameStatus == Control.STATUS_NOT_COA, 30);
        return control;
    }

    /// <summary>Behind the licence check: the record is made or read and the player stands in town, before the enter button.</summary>
    public static Control Login()
    {
        Control control = Start();
        control.IntoLoginStatus();
        Assert.True(EngineHost.RunUntil(() => PlayerManager.currPlayerUnit != null, 300));
        return control;
    }

    /// <summary>From the login screen into town with the main screen; a new player reads the story first.</summary>
    public static void EnterTown()
    {
        IGUI login = (IGUI)typeof(Control).GetField("loginGUI", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        login.GameObject.GetComponentInChildren<Button>().onClick.Invoke();
        EngineHost.Frame();
        for (IGUI story; (story = Control.guiManager.FindGUI(GUIDef.GUI_StoryGUI)) != null; EngineHost.Frame())
        {
            story.GameObject.transform.FindChild("Btn_jixu").GetComponent<Button>().onClick.Invoke();
        }
        Assert.True(EngineHost.RunUntil(() => Control.gameStatus == Control.STATUS_GAMELOOP, 600));
    }

    /// <summary>A first run (or, with fresh false, a restart on the same record) into town with the main screen.</summary>
    public static Control ReachTown(bool fresh = true)
    {
        if (fresh)
            FreshDataPath();
        Control control = Login();
        EnterTown();
        return control;
    }

    /// <summary>The player drags across the town and lets go: the camera turns half a turn to the other building.</summary>
    public static void TurnCamera()
    {
        EngineHost.MouseDown(0, new Vector2(200, 640));
        EngineHost.Frame();
        EngineHost.MouseMove(new Vector2(560, 640));
        EngineHost.Frame();
        EngineHost.MouseUp(0, new Vector2(560, 640));
        EngineHost.Frames(40);
    }

    static void Restart()
    {
        Assembly game = typeof(Control).Assembly;
        if (initial == null)
        {
            initial = new List<(FieldInfo, object, MethodInfo)>();
            foreach (Type t in game.GetTypes())
            {
                // The combat engine keeps its statics (each scene core starts its own), and so does a type whose
                // static constructor of its own may need the game running.
                if (t.Namespace != null || t.ContainsGenericParameters || t.TypeInitializer != null && (t.Attributes & TypeAttributes.BeforeFieldInit) == 0)
                    continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly)
                        continue;
                    object value = f.GetValue(null);
                    bool empty = value is ICollection c && c.Count == 0;
                    initial.Add((f, value, empty ? value.GetType().GetMethod("Clear", Type.EmptyTypes) : null));
                }
            }
        }
        foreach (var (field, value, clear) in initial)
        {
            field.SetValue(null, value);
            clear?.Invoke(value, null);
        }
        // The engine's registry of live components empties as a process ends.
        ((IDictionary)typeof(ComponentEngine.DomeComponentMeta).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        EngineHost.Reset();
    }
}
