// Stands in for Unity's UnityEngine.SceneManagement: loading a scene clears the scene (bar DontDestroyOnLoad objects)
// and makes what a new Unity scene holds, a "Main Camera" tagged MainCamera and a "Directional Light".
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// The load happens at the start of the next frame, as in Unity; the operation is done then.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            EngineHost.pending.Add(() =>
            {
                foreach (GameObject go in GameObject.AllLive.Where(g => g.transform.parent == null && !g.keep).ToList()) go.DestroyNow();
                GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
                camera.transform.position = new Vector3(0, 1, -10);
                camera.AddComponent<Camera>();
                new GameObject("Directional Light").AddComponent<Light>();
                op.isDone = true;
                sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
            });
            return op;
        }

        internal static void Reset() { sceneLoaded = null; }
    }
}
