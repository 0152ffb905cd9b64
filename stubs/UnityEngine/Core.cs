// Stand-in for the Unity engine, part 3: values and services — vectors, colours, math, random, time,
// input, debug log, application, screen, PlayerPrefs (kept in a file) and Resources (read from the
// output's Resources/ folder). What a user would see or hear prints one line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        /// <summary>
        /// Indexes 0 and 1 give x and y, and every other index gives z, whereas Unity throws for an
        /// index outside 0 to 2.
        /// </summary>
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    public struct Vector4 {
        public float x, y, z, w;
    }

    public struct Quaternion {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Matrix4x4 {
        public Vector3 scale;
        public static Matrix4x4 Scale(Vector3 v) => new Matrix4x4 { scale = v };
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color blue => new Color(0, 0, 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a);
    }

    public struct Bounds {
        public Vector3 size;
        /// <summary>
        /// The center argument is dropped and only the size is kept, whereas Unity's Bounds also
        /// stores the center.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size) { this.size = size; }
    }

    public struct Ray {
        public Vector3 origin;
        public Ray(Vector3 origin) { this.origin = origin; }
    }

    public struct RaycastHit {
        public Collider collider { get; internal set; }
    }

    public static class Physics {
        /// <summary>Hits the collider of the scene object the player taps.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
            // The ray is ignored: the hit is whatever collider Engine.TappedCollider reports,
            // whereas Unity casts along the ray against the physics colliders.
            hitInfo = new RaycastHit { collider = Engine.TappedCollider() };
            return hitInfo.collider != null;
        }
    }

    public static class Mathf {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float SmoothStep(float from, float to, float t) {
            t = Clamp(t, 0, 1);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random {
        static System.Random rng = new System.Random();
        public static int seed { set => rng = new System.Random(value); }
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max itself never comes back, whereas Unity documents the
        /// float Range as including max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time {
        /// <summary>
        /// Each frame counts as a fixed 0.02 seconds, and time moves only through Advance, whereas
        /// Unity measures real elapsed time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        static double now, sinceLoad;
        public static float time => (float)now;
        public static float timeSinceLevelLoad => (float)sinceLoad;
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; now += 0.02; sinceLoad += 0.02; }
        internal static void LevelLoaded() => sinceLoad = 0;
        internal static void Reset() { frameCount = 0; now = sinceLoad = 0; }
    }

    public enum KeyCode { None = 0, Escape = 27, Menu = 319, Mouse0 = 323 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId;
        public TouchPhase phase;
    }

    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// No touch ever arrives and the mouse always reads as the origin, so only the key sets and
        /// Engine's taps supply input.
        /// </summary>
        public static Touch[] touches => new Touch[0];
        public static Vector3 mousePosition => Vector3.zero;
        internal static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        internal static void Release(KeyCode key) { held.Remove(key); up.Add(key); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Clear() { held.Clear(); EndFrame(); }
    }

    public static class Debug {
        /// <summary>The player's debug switch (a development build).</summary>
        public static bool isDebugBuild { get; set; }
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public static class Application {
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; }
        public static void LoadLevel(string name) => Engine.pendingLoad = name;
        public static void OpenURL(string url) => Console.WriteLine("[open URL] " + url);
        public static void Quit() { Console.WriteLine("[application quits]"); Engine.quitRequested = true; }
    }

    public static class Handheld {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
    }

    public static class Screen {
        public static int sleepTimeout { get; set; }
    }

    /// <summary>Kept in a file (set by the player) so progress survives a restart; only in memory when none is set.</summary>
    public static class PlayerPrefs {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        /// <summary>Starts from the given file's contents (or from empty prefs kept in memory when null).</summary>
        public static void UseFile(string path) {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) { return; }
            foreach (string line in File.ReadAllLines(path)) {
                int tab = line.IndexOf('\t');
                if (tab > 0) { values[line.Substring(0, tab)] = line.Substring(tab + 1); }
            }
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, string value) {
            values[key] = value;
            if (file == null) { return; }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            // The whole file is rewritten on each SetInt or SetString, whereas Unity writes its
            // prefs on Save or at quit.
            File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }

    public static class Resources {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Text files become a TextAsset, pictures a Texture2D; null when missing.</summary>
        public static T Load<T>(string path) where T : Object {
            if (!loaded.TryGetValue(path, out Object asset)) {
                string dir = Path.GetDirectoryName(Path.Combine(root, path));
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                string name = Path.GetFileName(path);
                if (file == null) {
                    asset = null;
                } else if (file.EndsWith(".png") || file.EndsWith(".jpg")) {
                    asset = new Texture2D { name = path };
                } else {
                    asset = new TextAsset(File.ReadAllText(file)) { name = name };
                }
                loaded[path] = asset;
            }
            return asset as T;
        }
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
}
