// Stands in for the Unity player's loop (not a Unity class): the host and the tests run frames and act as the person at the device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        const float FixedStep = 0.02f;
        static float fixedTime;

        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Action> pending = new List<Action>();

        /// Set when the game calls Application.Quit.
        public static bool QuitRequested { get; internal set; }

        /// A fresh world: every object gone (without messages), time 0, input cleared, PlayerPrefs read again from their file.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive.ToList())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            GameObject.ClearScene();
            toDestroy.Clear();
            coroutines.Clear();
            pending.Clear();
            SceneManagement.SceneManager.Reset();
            Resources.UnloadUnusedAssets();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Random.InitState(0);
            Application.Reset();
            QuitRequested = false;
            Input.Clear();
            PlayerPrefs.Reload();
        }

        /// One frame in Unity's order: scene loads, Start, FixedUpdate (each fixed step due), Update, coroutines,
        /// LateUpdate, OnGUI (a Repaint event), then the objects destroyed during the frame go; time moves on a frame.
        public static void Frame()
        {
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.frameCount++;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (Action load in pending.ToList()) { pending.Remove(load); load(); }
            foreach (MonoBehaviour mb in Scripts())
                if (Live(mb) && !mb.started) { mb.started = true; mb.Send("Start"); }
            while (fixedTime + FixedStep <= Time.time)
            {
                fixedTime += FixedStep;
                Time.deltaTime = FixedStep;
                Send("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = dt * Time.timeScale;
            Send("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.steppedFrame == Time.frameCount) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) c.done = true;
                else if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");
            Event.current = new Event { type = EventType.Repaint };
            Send("OnGUI");
            Event.current = null;
            while (toDestroy.Count > 0)
            {
                List<Object> now = toDestroy.ToList();
                toDestroy.Clear();
                foreach (Object o in now) o.DestroyNow();
            }
            Input.EndFrame();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// Runs frames until the condition holds (checked before each), at most maxFrames; says whether it held.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// The application goes to the background (true) or comes back (false): OnApplicationPause.
        public static void Pause(bool paused) { Send("OnApplicationPause", paused, false); }

        /// The application is closing: OnApplicationQuit.
        public static void Quit() { Send("OnApplicationQuit", null, false); }

        public static void KeyDown(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
        public static void KeyUp(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }
        public static void MouseMove(Vector2 position) { Input.mouse = new Vector3(position.x, position.y, 0); }
        public static void MouseDown(int button, Vector2 position) { MouseMove(position); Input.mouseHeld[button] = Input.mouseDown[button] = true; }
        public static void MouseUp(int button, Vector2 position) { MouseMove(position); Input.mouseHeld[button] = false; Input.mouseUp[button] = true; }

        /// A finger touches, moves or lifts (for the coming frame; after it a touch is Stationary, an ended one gone).
        /// Finger 0 also moves the mouse and its button 0, as Unity does on a phone.
        public static void Touch(int fingerId, TouchPhase phase, Vector2 position)
        {
            int i = Input.touches.FindIndex(t => t.fingerId == fingerId);
            UnityEngine.Touch touch = new UnityEngine.Touch(fingerId, phase, position);
            if (i < 0) Input.touches.Add(touch); else Input.touches[i] = touch;
            if (fingerId != 0) return;
            if (phase == TouchPhase.Began) MouseDown(0, position);
            else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) MouseUp(0, position);
            else MouseMove(position);
        }

        static List<MonoBehaviour> Scripts()
        {
            return GameObject.AllLive.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.go.activeInHierarchy; }

        static void Send(string message, object arg = null, bool startedOnly = true)
        {
            foreach (MonoBehaviour mb in Scripts())
                if (Live(mb) && (mb.started || !startedOnly)) mb.Send(message, arg);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == owner) c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                default: return true;
            }
        }

        /// Runs a coroutine to its next yield: nested enumerators run at once, the rest wait (a frame, seconds, an operation).
        internal static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); break; }
                if (!more) { c.stack.Pop(); continue; }
                c.waitFor = top.Current;
                if (c.waitFor is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (c.waitFor is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
            c.done = true;
        }
    }
}
