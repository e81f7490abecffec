// Stand-in for Unity's engine (UnityEngine): Time, Input, Screen, Debug, Application, Resources, SceneManager, LayerMask, PlayerPrefs, Camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        public static float time => (float)s_time;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            s_time += deltaTime; frameCount++;
        }
        internal static void Clear() { s_time = 0; deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1f; }
    }

    // Mouse state set by EngineHost's pointer calls; Down/Up hold during the frame step right after the change.
    public static class Input
    {
        static readonly bool[] s_held = new bool[3];
        static readonly int[] s_downFrame = { -1, -1, -1 }, s_upFrame = { -1, -1, -1 };
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int b) => s_held[b];
        public static bool GetMouseButtonDown(int b) => s_downFrame[b] == Time.frameCount;
        public static bool GetMouseButtonUp(int b) => s_upFrame[b] == Time.frameCount;
        internal static void Set(Vector3 pos, bool pressed, int b = 0)
        {
            mousePosition = pos;
            if (pressed == s_held[b]) return;
            s_held[b] = pressed;
            if (pressed) s_downFrame[b] = Time.frameCount + 1; else s_upFrame[b] = Time.frameCount + 1;
        }
        internal static void Clear()
        {
            mousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++) { s_held[i] = false; s_downFrame[i] = s_upFrame[i] = -1; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// This is fixed at 1280 whatever the window, while Unity reports the actual screen width.
        /// </summary>
        public static int width => 1280;
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to EngineHost.Trace with a "log: " prefix instead of the Unity console,
        /// which is how tests count lines such as "log: RemoveBlocker".
        /// </summary>
        public static void Log(object message) => EngineHost.Trace("log: " + message);
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// This is always LinuxPlayer, while Unity reports the platform the game really runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string dataPath => Path.Combine(EngineHost.RepoRoot, "Assets");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string persistentDataPath
        {
            get { var p = EngineHost.PersistentDataPath; Directory.CreateDirectory(p); return p; }
        }
    }

    public class AsyncOperation : YieldInstruction { }

    public static class Resources
    {
        // Prefabs come from EngineHost.RegisterPrefab (a template, built once per Reset); audio from Assets/Resources/<path>.wav.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(AudioClip))
                return File.Exists(Path.Combine(Application.dataPath, "Resources", path + ".wav")) ? (T)(Object)new AudioClip(Path.GetFileName(path)) : null;
            var go = EngineHost.Template(path);
            if (go == null) return null;
            if (go is T g) return g;
            return typeof(Component).IsAssignableFrom(typeof(T)) ? (T)(object)go.GetComponent(typeof(T)) : null;
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public struct LayerMask
    {
        static readonly string[] s_names = { "Default", null, null, null, null, "UI", null, null, "SpriteDragLayer" };
        public static int NameToLayer(string name) => Array.IndexOf(s_names, name);
    }

    // Kept in <persistent>/playerprefs.txt, one "key<TAB>type<TAB>value" line each, written on every change.
    public static class PlayerPrefs
    {
        static SortedDictionary<string, object> s_data;
        static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "playerprefs.txt");
        public static IReadOnlyDictionary<string, object> Values => Data;
        static SortedDictionary<string, object> Data => s_data ??= Load();
        internal static void Reload() => s_data = null;

        static SortedDictionary<string, object> Load()
        {
            var d = new SortedDictionary<string, object>(StringComparer.Ordinal);
            if (!File.Exists(FilePath)) return d;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                string k = Unescape(p[0]), v = Unescape(p[2]);
                if (p[1] == "int" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) d[k] = i;
                else if (p[1] == "float" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) d[k] = f;
                else if (p[1] == "string") d[k] = v;
            }
            return d;
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static void Set(string key, object v) { Data[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    }

    // Orthographic with a fixed linear mapping: screen = (world - camera position) * 72 + (640, 360); z passes through.
    public class Camera : Behaviour
    {
        public bool orthographic = true;

        public static Camera main
        {
            // Unity's main is null when no enabled camera is tagged MainCamera. This falls back to
            // the first enabled camera found instead.
            get
            {
                Camera first = null;
                foreach (var c in EngineHost.ActiveComponents())
                    if (c is Camera cam && cam.m_enabled && !cam.m_destroyed)
                    {
                        if (cam.CompareTag("MainCamera")) return cam;
                        first ??= cam;
                    }
                return first;
            }
        }

        internal static Vector3 Map(Vector3 world, Vector3 cam) =>
            new Vector3((world.x - cam.x) * 72f + 640f, (world.y - cam.y) * 72f + 360f, world.z);
        public Vector3 WorldToScreenPoint(Vector3 world) => Map(world, transform.position);
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var c = transform.position;
            return new Vector3((screen.x - 640f) / 72f + c.x, (screen.y - 360f) / 72f + c.y, screen.z);
        }
        public Ray ScreenPointToRay(Vector3 screen)
        {
            var w = ScreenToWorldPoint(screen);
            return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);
    }
}
