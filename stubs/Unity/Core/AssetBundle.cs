// Stands in for Unity's UnityEngine.AssetBundle and WWW: a bundle is plain text, `@Type name` starting each asset (the first is mainAsset);
// a GameObject's body is the prefab text, an AudioClip's or AnimationClip's its length in seconds, any other object's its XML
// (XmlSerializer; an empty body gives a blank one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            // The request is finished when returned, whereas Unity's finishes over later frames.
            return new AssetBundleCreateRequest { assetBundle = Read(binary), isDone = true };
        }

        internal static AssetBundle Read(byte[] binary)
        {
            AssetBundle bundle = new AssetBundle();
            string[] lines = new StreamReader(new MemoryStream(binary)).ReadToEnd().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("@")) continue;
                string[] head = lines[i].TrimEnd('\r').Substring(1).Split(' ', 2);
                int end = Array.FindIndex(lines, i + 1, l => l.StartsWith("@"));
                List<string> body = lines.Skip(i + 1).Take((end < 0 ? lines.Length : end) - i - 1).ToList();
                Object asset = ReadAsset(head[0], body);
                if (asset == null) continue;
                asset.name = head.Length > 1 ? head[1] : "";
                bundle.assets.Add(asset);
            }
            return bundle;
        }

        static Object ReadAsset(string typeName, List<string> body)
        {
            if (typeName == "GameObject") return Prefab.Read(body);
            string text = string.Join("\n", body).Trim();
            if (typeName == "AudioClip") return new AudioClip { length = float.Parse(text, CultureInfo.InvariantCulture) };
            if (typeName == "AnimationClip") return new AnimationClip { length = float.Parse(text, CultureInfo.InvariantCulture) };
            Type type = Prefab.FindType(typeName, typeof(Object));
            if (type == null) { Debug.LogError("AssetBundle: no type " + typeName); return null; }
            if (text.Length == 0) return (Object)Activator.CreateInstance(type, true);
            return (Object)new XmlSerializer(type).Deserialize(new StringReader(text));
        }

        public Object mainAsset { get { return assets.FirstOrDefault(); } }
        public Object LoadAsset(string name, Type type) { return assets.FirstOrDefault(a => a.name == name && type.IsInstanceOfType(a)); }
        public Object[] LoadAllAssets() { return assets.ToArray(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object a in assets) a.DestroyNow();
            destroyed = true;
        }
    }

    /// Reads a file:// address at once, an http one in the background (isDone when the answer is in).
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        byte[] data;
        readonly Task task;

        public WWW(string url)
        {
            if (!url.StartsWith("file://")) { task = Get(url); return; }
            string path = url.Substring(7);
            if (File.Exists(path)) data = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }

        async Task Get(string url)
        {
            try { data = await http.GetByteArrayAsync(url).ConfigureAwait(false); }
            catch (Exception e) { error = e.Message; }
        }

        public bool isDone { get { return task == null || task.IsCompleted; } }
        public string error { get; private set; }
        public string text { get { return data == null ? "" : new StreamReader(new MemoryStream(data)).ReadToEnd(); } }
        public AssetBundle assetBundle { get { return data == null ? null : AssetBundle.Read(data); } }
        /// <summary>
        /// Does nothing, whereas Unity's Dispose stops a download still running and frees its data.
        /// </summary>
        public void Dispose() { }
    }
}
