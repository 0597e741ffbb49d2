// Stand-in for Unity's engine (UnityEngine): the device and platform statics (Screen, Debug, Application, PlayerPrefs, Resources, TextAsset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// A phone-sized portrait screen; settable for tests.
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 326f;
    }

    public static class Debug
    {
        public static bool isDebugBuild => false; // the headless build is a release build
        public static void Log(object message) => Console.Out.WriteLine("[Log] " + message);
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.Out.WriteLine("[Exception] " + exception);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// Every address OpenURL was given, in order.
        public static readonly List<string> OpenedURLs = new List<string>();
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Game");
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying => true;
        public static void OpenURL(string url) { OpenedURLs.Add(url); Console.Out.WriteLine("[OpenURL] " + url); }
    }

    /// Key/value preferences kept in memory and written by Save to PlayerPrefs.txt under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out string s) ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();

        /// Writes every key as {"key": "text"} JSON.
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        /// Forgets unsaved values and reads the saved file again (none: empty).
        public static void Reload()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
                values[kv.Key] = kv.Value;
        }
    }

    /// Text or binary data loaded from a Resources folder.
    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public override string ToString() => text;
    }

    /// Assets in the Resources folder copied beside the program (src/Resources in the build output).
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset)) return null;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
            if (file == null) return null;
            var asset = new TextAsset(File.ReadAllBytes(file)) { name = name };
            return (T)(Object)asset;
        }

        public static void UnloadUnusedAssets() { }
    }
}
