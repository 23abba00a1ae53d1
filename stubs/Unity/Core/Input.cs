// Stands in for Unity's UnityEngine.Input (with Touch, TouchPhase, KeyCode): what EngineHost says a person does.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static Vector3 mouse;

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        /// After a frame: presses and releases are over, touches that ended are gone, the rest are held still.
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++) touches[i] = new Touch(touches[i].fingerId, TouchPhase.Stationary, touches[i].position);
        }

        internal static void Clear()
        {
            held.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            touches.Clear();
            EndFrame();
            mouse = new Vector3(0, 0, 0);
        }
    }

    public struct Touch
    {
        internal Touch(int fingerId, TouchPhase phase, Vector2 position) { this.fingerId = fingerId; this.phase = phase; this.position = position; }
        public int fingerId { get; }
        public TouchPhase phase { get; }
        public Vector2 position { get; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27, A = 97, D = 100, S = 115, W = 119 }

    public sealed class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; internal set; }
    }

    public enum EventType { Repaint = 7 }
}
