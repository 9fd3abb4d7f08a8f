// Stands in for Unity's platform services: Input (as the console player sets it), Application and
// Debug (printing a line), sound (a line per clip played), Resources (files under the program's
// Resources folder; prefabs made from the class of that name), PlayerPrefs (one JSON file) and WWW (a
// real GET through HttpClient).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Only mouse button 0 (the one finger). Key and touch changes take effect for the next frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static int pendingPhase = -1, phase = -1; // 0 down, 1 move, 2 up
        static bool held;
        static Vector3 pendingPosition, position;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return position; } }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && phase == 0; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && phase == 2; }

        /// <summary>The key is down during the next frame.</summary>
        internal static void PressKey(KeyCode key) { pendingKeys.Add(key); }
        /// <summary>The finger goes down, moves or goes up at screen pixel x,y in the next frame.</summary>
        internal static void Touch(int touchPhase, float x, float y) { pendingPhase = touchPhase; pendingPosition = new Vector3(x, y, 0); }

        internal static void BeginFrame()
        {
            keys.Clear();
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
            phase = pendingPhase;
            pendingPhase = -1;
            if (phase >= 0) { position = pendingPosition; held = phase != 2; }
        }

        internal static void Clear()
        {
            pendingKeys.Clear(); keys.Clear();
            pendingPhase = phase = -1; held = false;
            position = Vector3.zero; multiTouchEnabled = true;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>Set by Quit; the player stops.</summary>
        public static bool quitRequested { get; internal set; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { Console.WriteLine("Quit"); quitRequested = true; }
        internal static void Clear() { targetFrameRate = -1; runInBackground = false; quitRequested = false; QualitySettings.vSyncCount = 0; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() { return text; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { if (clip is not null) Console.WriteLine("Sound: " + clip.name); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static void Clear() { prefabs.Clear(); }

        /// <summary>A TextAsset, Sprite or AudioClip from the file of that path with any extension (null when
        /// there is none); a GameObject: a prefab (outside the scene) holding the MonoBehaviour named after
        /// the path's last part, filled as a prefab would be.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Prefab(path) as T;
            string file = FindFile(path);
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            if (typeof(T) == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file)) { name = name } as T;
            if (typeof(T) == typeof(Sprite)) return new Sprite { name = name } as T;
            if (typeof(T) == typeof(AudioClip)) return new AudioClip { name = name } as T;
            return null;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Type type = Prefabs.FindBehaviour(name);
            if (type != null)
            {
                prefab = new GameObject(name, false);
                Prefabs.Add(prefab, type, 0);
            }
            return prefabs[path] = prefab;
        }
    }

    // Kept in the file named by PLAYERPREFS_FILE (default playerprefs.json in the working folder),
    // written on every change. As in Unity, only the main thread (the one that loaded them) may use them.
    public static class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true, WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };
        static string file;
        static Data data;
        static Thread mainThread;

        static PlayerPrefs() { Load(); }

        internal static void Load()
        {
            lock (gate)
            {
                mainThread = Thread.CurrentThread;
                string env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                file = Path.GetFullPath(string.IsNullOrEmpty(env) ? "playerprefs.json" : env);
                try { data = File.Exists(file) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(file), options) : null; }
                catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: " + file + " can't be read: " + e.Message); data = null; }
                data ??= new Data();
            }
        }

        static void OnMainThread()
        {
            if (Thread.CurrentThread != mainThread) throw new InvalidOperationException("PlayerPrefs can only be used from the main thread");
        }

        static T Get<T>(Dictionary<string, T> dict, string key, T defaultValue)
        {
            OnMainThread();
            lock (gate) return dict.TryGetValue(key, out T value) ? value : defaultValue;
        }

        static void Set<T>(Func<Data, Dictionary<string, T>> dict, string key, T value)
        {
            OnMainThread();
            lock (gate)
            {
                Remove(key);
                dict(data)[key] = value;
                Save();
            }
        }

        static void Remove(string key) { data.ints.Remove(key); data.floats.Remove(key); data.strings.Remove(key); }

        public static bool HasKey(string key) { OnMainThread(); lock (gate) return data.ints.ContainsKey(key) || data.floats.ContainsKey(key) || data.strings.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(data.ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(data.floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(data.strings, key, defaultValue); }
        public static void SetInt(string key, int value) { Set(d => d.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(d => d.floats, key, value); }
        public static void SetString(string key, string value) { Set(d => d.strings, key, value); }
        public static void Save()
        {
            lock (gate)
            {
                try { File.WriteAllText(file, JsonSerializer.Serialize(data, options)); }
                catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: " + file + " can't be written: " + e.Message); }
            }
        }
    }

    // A GET started at once. The http_proxy variable is read for each request. A coroutine that
    // yields it waits (blocking, up to 6 s) until it is done.
    public class WWW : IDisposable
    {
        readonly Task task;
        volatile string mText = "";

        public WWW(string url)
        {
            task = Task.Run(() => Get(url));
        }

        void Get(string url)
        {
            try
            {
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                HttpClientHandler handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
                if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
                using HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
                using HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode) mText = body;
            }
            catch (Exception) { }
        }

        internal void WaitDone() { task.Wait(TimeSpan.FromSeconds(6)); }

        /// <summary>The body once done and successful; empty otherwise.</summary>
        public string text { get { return task.IsCompleted ? mText : ""; } }
        public void Dispose() { }
    }
}
