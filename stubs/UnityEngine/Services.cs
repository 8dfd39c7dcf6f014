// Stand-in for the engine's runtime services (Time, Input, Application, Debug, PlayerPrefs, Screen,
// Handheld, Camera). The host (Engine.cs and the example) sets time, input and the screen; what a
// phone would do (open a link, vibrate) is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        D = 100,
        P = 112,
        R = 114,
        Delete = 127,
        Menu = 319
    }

    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        internal static void SetTouch(int fingerId, Vector2 position)
        {
            int index = touchList.FindIndex(t => t.fingerId == fingerId);
            if (index < 0)
            {
                touchList.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
            }
            else
            {
                Touch touch = touchList[index];
                touch.phase = touch.position == position ? TouchPhase.Stationary : TouchPhase.Moved;
                touch.position = position;
                touchList[index] = touch;
            }
        }

        internal static void EndTouch(int fingerId)
        {
            int index = touchList.FindIndex(t => t.fingerId == fingerId);
            if (index < 0) return;
            Touch touch = touchList[index];
            touch.phase = TouchPhase.Ended;
            touchList[index] = touch;
        }

        internal static void PressKey(KeyCode key) { keysDown.Add(key); }
        internal static void ReleaseKey(KeyCode key) { keysUp.Add(key); }

        /// <summary>Ended touches are gone, the others stay still; key events last one frame.</summary>
        internal static void NextFrame()
        {
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch touch = touchList[i];
                touch.phase = TouchPhase.Stationary;
                touchList[i] = touch;
            }
            keysDown.Clear();
            keysUp.Clear();
        }

        internal static void Reset()
        {
            touchList.Clear();
            keysDown.Clear();
            keysUp.Clear();
        }
    }

    public enum LogType
    {
        Warning,
        Log
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static int targetFrameRate = -1;
        /// <summary>
        /// Fixed values stand in for what the engine reads from the build and the running player.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static bool isEditor { get { return false; } }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[phone] opens " + url);
        }

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine("[" + type.ToString().ToLowerInvariant() + "] " + message);
            // Handlers always receive an empty stack trace here, whereas the engine can pass the
            // trace of the log call.
            if (logMessageReceived != null) logMessageReceived(message, string.Empty, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message == null ? "Null" : message.ToString(), LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message == null ? "Null" : message.ToString(), LogType.Warning); }

        /// <summary>Nothing is drawn here.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Console.WriteLine("[phone] vibrates");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are writable fields so the host can set the screen size, whereas in the engine
        /// they are read-only and report the device's real screen.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;
    }

    /// <summary>Kept in a JSON file: read at first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static Dictionary<string, string> strings;

        static string filePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "arcade-game", "playerprefs.json");

        /// <summary>Where the prefs are kept; pointing it at a file reads that file at next use.</summary>
        public static string path
        {
            get { return filePath; }
            set
            {
                filePath = value;
                ints = null;
                strings = null;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            Load();
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Load();
            strings.Remove(key);
            ints[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            Load();
            string value;
            return strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Load();
            ints.Remove(key);
            strings[key] = value;
        }

        public static void DeleteAll()
        {
            Load();
            ints.Clear();
            strings.Clear();
        }

        public static void Save()
        {
            Load();
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            var stored = new Dictionary<string, object> { { "ints", ints }, { "strings", strings } };
            File.WriteAllText(path, JsonSerializer.Serialize(stored));
        }

        static void Load()
        {
            if (ints != null) return;
            ints = new Dictionary<string, int>();
            strings = new Dictionary<string, string>();
            if (!File.Exists(path)) return;
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty p in document.RootElement.GetProperty("ints").EnumerateObject()) ints[p.Name] = p.Value.GetInt32();
                foreach (JsonProperty p in document.RootElement.GetProperty("strings").EnumerateObject()) strings[p.Name] = p.Value.GetString();
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject root in Engine.roots)
                {
                    foreach (Camera camera in root.GetComponentsInChildren<Camera>())
                    {
                        if (camera.enabled && camera.gameObject.tag == "MainCamera" && camera.gameObject.activeInHierarchy) return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>The whole screen.</summary>
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

        /// <summary>Orthographic: the screen's height spans twice orthographicSize, centred on the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Only position and orthographicSize are used here; the camera's rotation, projection
            // mode and viewport rect, which the engine applies, are ignored.
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 cameraPosition = transform.position;
            return new Vector3(cameraPosition.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                cameraPosition.y + (position.y - Screen.height / 2f) * unitsPerPixel,
                cameraPosition.z + position.z);
        }
    }
}
