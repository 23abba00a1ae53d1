// Stands in for the Unity player: builds the boot scene (the "Control" object with its EventSystem) and runs frames
// until Application.Quit or the frame count given on the command line; the log goes to the console.
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host
{
    public static Control Boot()
    {
        EngineHost.Reset();
        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        GameObject go = new GameObject("Control");
        go.SetActive(false);
        Control control = go.AddComponent<Control>();
        control.eventSystem = eventSystem;
        go.SetActive(true);
        return control;
    }

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        Boot();
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Frame();
        }
        Debug.Log("Host: stopped at frame " + Time.frameCount + ", game status " + Control.gameStatus);
        return 0;
    }
}
