// Stands in for Unity's UnityEngine.Resources: loads Assets/Resources/<path>.<ext> beside the program; a missing file gives null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static readonly (string ext, Type type)[] kinds =
        {
            (".prefab", typeof(GameObject)), (".txt", typeof(TextAsset)), (".bytes", typeof(TextAsset)), (".xml", typeof(TextAsset)),
            (".png", typeof(Texture2D)), (".png", typeof(Sprite)), (".ttf", typeof(Font)), (".otf", typeof(Font)),
            (".ogg", typeof(AudioClip)), (".wav", typeof(AudioClip)), (".mp3", typeof(AudioClip)),
        };

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            if (loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            string file = Path.Combine(Application.dataPath, "Resources", path);
            foreach (var (ext, type) in kinds)
            {
                if (!systemTypeInstance.IsAssignableFrom(type) || !File.Exists(file + ext)) continue;
                Object asset = Read(file + ext, type);
                asset.name = Path.GetFileName(path);
                return loaded[key] = asset;
            }
            return null;
        }

        static Object Read(string file, Type type)
        {
            if (type == typeof(GameObject)) return Prefab.Read(File.ReadAllLines(file));
            if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file));
            if (type == typeof(Texture2D)) { Texture2D t = new Texture2D(); t.ReadSize(File.ReadAllBytes(file)); return t; }
            // Sprite, Font and AudioClip come back empty, where Unity's carry the file's data.
            if (type == typeof(Sprite)) return new Sprite();
            if (type == typeof(Font)) return new Font();
            return new AudioClip();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Other objects are ignored silently, where Unity reports an error.
            if (assetToUnload != null && !(assetToUnload is GameObject || assetToUnload is Component || assetToUnload is AssetBundle)) assetToUnload.destroyed = true;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Only the cache is cleared, and at once; Unity unloads assets asynchronously.
            loaded.Clear();
            return new AsyncOperation { isDone = true };
        }
    }
}
