// Stand-in for the Unity engine's Resources (prefabs the host registers by path, sound files from
// the host's Resources folder), PlayerPrefs (kept in a small file) and SceneManager (scenes built
// by builders the host registers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// <summary>The host's Resources folder: sounds (WAV) and text files (TXT) are read from it.</summary>
        public static string folder = "Resources";

        /// <summary>Registers a prefab by path; it is built once, on first load, and never runs.</summary>
        public static void Register(string path, Func<GameObject> build) { builders[path] = build; loaded.Remove(path); }
        internal static void Reset() { builders.Clear(); loaded.Clear(); }

        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out var asset))
            {
                if (builders.TryGetValue(path, out var build))
                {
                    Engine.buildingAssets++;
                    try { asset = build(); } finally { Engine.buildingAssets--; }
                }
                else if (typeof(T) == typeof(TextAsset) && File.Exists(Path.Combine(folder, path + ".txt")))
                    asset = new TextAsset(File.ReadAllText(Path.Combine(folder, path + ".txt"))) { name = Path.GetFileName(path) };
                else if (File.Exists(Path.Combine(folder, path + ".wav")))
                    asset = AudioClip.FromWav(path, Path.Combine(folder, path + ".wav"));
                if (asset == null) return null;
                loaded[path] = asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return asset as T;
        }
    }

    /// <summary>A text file under the Resources folder.</summary>
    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text) { this.text = text; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string s_Path = "playerprefs.txt";

        /// <summary>The file the values are kept in; setting it reads that file.</summary>
        public static string path { get => s_Path; set { s_Path = value; values = null; } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(s_Path))
                    foreach (var line in File.ReadAllLines(s_Path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }

        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void Save() => File.WriteAllLines(s_Path, Values.Select(p => p.Key + "\t" + p.Value));
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Registers the code that builds a scene's objects.</summary>
        public static void Register(string name, Action build) => builders[name] = build;
        internal static void Reset() => builders.Clear();

        /// <summary>At the end of the frame: the scene's objects go (but those kept on load) and the named scene is built.</summary>
        public static void LoadScene(string name) => Engine.pendingScene = name;

        internal static void Build(string name)
        {
            if (builders.TryGetValue(name, out var build)) build();
        }
    }
}
