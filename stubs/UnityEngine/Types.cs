// Stand-in for the rest of the Unity engine API that the game's scripts use (UnityEngine): vectors
// and maths, time, input, cameras, screen, application and level loading, saved preferences,
// resources, logging, sprites, animators, audio, colliders, and Android's Java bridge. Plain
// replacements that do the work these scripts rely on; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color green { get { return new Color(0, 1, 0); } }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object o) { return o is Rect r && r == this; }
        public override int GetHashCode() { return (x, y, width, height).GetHashCode(); }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        /// <summary>1 for zero and above, -1 below, as Unity's.</summary>
        public static float Sign(float f) { return f >= 0 ? 1 : -1; }
        public static float Clamp01(float f) { return f < 0 ? 0 : f > 1 ? 1 : f; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int seed { set { random = new System.Random(value); } }
        /// <summary>The maximum is left out.</summary>
        public static int Range(int min, int max) { return min >= max ? min : random.Next(min, max); }
        /// <summary>
        /// Here max is never returned, because NextDouble stays below 1, while Unity's float Range
        /// can return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    /// <summary>Simulated time, advanced by the frames the host runs.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    /// <summary>Set by the host; a key and a touch last for the next frame only.</summary>
    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static string keyDown;
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(string name) { return keyDown == name; }
        public static void PressKey(string name) { keyDown = name; }
        public static void AddTouch(TouchPhase phase, Vector2 deltaPosition)
        {
            touches.Add(new Touch { phase = phase, deltaPosition = deltaPosition });
        }
        internal static void EndFrame() { keyDown = null; touches.Clear(); }
    }

    public static class Screen
    {
        public static int width = 480;
        public static int height = 800;
    }

    /// <summary>An orthographic camera looking down the z axis, drawing into rect of the screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.Objects())
                {
                    // A disabled Camera component still counts here, while Unity's Camera.main
                    // returns only an enabled camera tagged MainCamera.
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
                }
                return null;
            }
        }
        public int pixelWidth { get { return (int)(rect.width * Screen.width); } }
        public int pixelHeight { get { return (int)(rect.height * Screen.height); } }
        float HalfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(rect.x * Screen.width + ((world.x - p.x) / (2 * HalfWidth) + 0.5f) * pixelWidth,
                               rect.y * Screen.height + ((world.y - p.y) / (2 * orthographicSize) + 0.5f) * pixelHeight,
                               world.z - p.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 screen)
        {
            return new Vector3((screen.x - rect.x * Screen.width) / pixelWidth, (screen.y - rect.y * Screen.height) / pixelHeight, screen.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (viewport.x - 0.5f) * 2 * HalfWidth, p.y + (viewport.y - 0.5f) * 2 * orthographicSize, p.z + viewport.z);
        }
    }

    public enum SystemLanguage { English, Chinese, Unknown }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return language == "en" ? SystemLanguage.English : language == "zh" ? SystemLanguage.Chinese : SystemLanguage.Unknown;
            }
        }
        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadLevel(string name) { EngineHost.levelToLoad = name; }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static T Get<T>(string key, T defaultValue) { return prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteAll() { prefs.Clear(); }
    }

    public class TextAsset : Object
    {
        public string text;
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/name.xml beside the program.</summary>
        public static Object Load(string name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".xml");
            return File.Exists(path) ? new TextAsset { name = name, text = File.ReadAllText(path) } : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    /// <summary>A named blank placeholder.</summary>
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class ScriptableObject : Object { }

    /// <summary>
    /// Triggers play clips; a clip may end in an animation event, a method sent to the object when the
    /// clip has played at the animator's speed.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public Dictionary<string, KeyValuePair<float, string>> clipEvents = new Dictionary<string, KeyValuePair<float, string>>();
        readonly List<KeyValuePair<float, string>> waiting = new List<KeyValuePair<float, string>>();

        public bool HasWaitingEvent { get { return waiting.Count > 0; } }
        public void SetTrigger(string name)
        {
            if (clipEvents.TryGetValue(name, out var clipEvent)) waiting.Add(clipEvent);
        }
        void Update()
        {
            for (int i = 0; i < waiting.Count; i++)
            {
                waiting[i] = new KeyValuePair<float, string>(waiting[i].Key - Time.deltaTime * speed, waiting[i].Value);
                if (waiting[i].Key > 0) continue;
                string method = waiting[i].Value;
                waiting.RemoveAt(i--);
                gameObject.SendMessage(method);
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class BoxCollider : Behaviour { }

    public static class Social
    {
        /// <summary>
        /// The callback is never called in this stub, while Unity's Social API calls it back with
        /// the scores that were loaded.
        /// </summary>
        public static void LoadScores(string leaderboardID, Action<object[]> callback) { }
    }

    /// <summary>There is no Java VM here: constructing one throws.</summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject() { throw new NotSupportedException("no Java VM"); }
        public T Call<T>(string methodName, params object[] args) { throw new NotSupportedException("no Java VM"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        public T CallStatic<T>(string methodName, params object[] args) { throw new NotSupportedException("no Java VM"); }
    }

    public class ExecuteInEditMode : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
