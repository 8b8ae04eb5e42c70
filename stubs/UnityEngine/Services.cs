// Stand-in for the Unity engine: Time, Debug, Application, Screen, PlayerPrefs, Input, Camera and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float unscaledDeltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        static void Write(string line)
        {
            EngineHost.Logged.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        /// <summary>
        /// Prefixes the text with "Error: " and writes it like any other line; Unity adds no such
        /// prefix and logs the message with error severity instead.
        /// </summary>
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
    }

    public static class Application
    {
        /// <summary>The stand-in plays an Android phone.</summary>
        public static bool isMobilePlatform => true;

        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string p && p.Length > 0 ? p : Directory.GetCurrentDirectory();

        /// <summary>
        /// Raises OnApplicationQuit, writes PlayerPrefs and only sets EngineHost.QuitRequested, so
        /// the process keeps running afterwards, whereas a Unity player exits.
        /// </summary>
        public static void Quit()
        {
            Engine.SendAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at a 1080x1920 portrait screen, where Unity reports the real display size;
        /// sleepTimeout below is a plain field that changes nothing.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout;
    }

    /// <summary>Kept in a text file (PLAYERPREFS_FILE, default PlayerPrefs.txt in the working folder).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath =>
            Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p.Length > 0 ? p : "PlayerPrefs.txt";

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length < 3) continue;
                        string text = Uri.UnescapeDataString(parts[2]);
                        values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(text) : (object)text;
                    }
                return values;
            }
        }

        internal static void Unload() => values = null;

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p =>
                (p.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value.ToString())));
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static bool pressed;
        static Vector2 pointer;

        internal static void SetPointer(bool down, Vector2 screen)
        {
            pressed = down;
            pointer = screen;
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
        }

        internal static void Reset()
        {
            keysUp.Clear();
            pressed = false;
        }

        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        /// <summary>
        /// Only button 0 is ever reported pressed, unlike Unity, which tracks the other mouse
        /// buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static Vector3 mousePosition => new Vector3(pointer.x, pointer.y, 0);
    }

    /// <summary>An orthographic camera mapping the 1080x1920 screen onto the world, both ways.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main =>
            Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>
        /// Uses the orthographic mapping even when orthographic is false and ignores the camera's
        /// rotation, unlike Unity with perspective or rotated cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static event Action<Scene, LoadSceneMode> loaded;

        public static event Action<Scene, LoadSceneMode> sceneLoaded
        {
            add => loaded += value;
            remove => loaded -= value;
        }

        /// <summary>Loads after the current frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        internal static void RaiseLoaded(string name)
        {
            if (loaded == null) return;
            foreach (Action<Scene, LoadSceneMode> handler in loaded.GetInvocationList())
            {
                try
                {
                    handler(new Scene { name = name }, LoadSceneMode.Single);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void ClearHandlers() => loaded = null;
    }
}
