// Plain stand-in for the phone (touches, keys, location) and Unity's small services (Application,
// Debug, PlayerPrefs, RenderSettings, Material, Sprite). The host feeds the phone a frame at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape }

    public struct Touch
    {
        /// <summary>
        /// A Vector3 here, while Unity's Touch.position is a Vector2.
        /// </summary>
        public Vector3 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly LocationService location = new LocationService();

        /// <summary>Follows the latest touch, as on a phone.</summary>
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        /// <summary>Host: a touch for the next frame.</summary>
        public static void Feed(float x, float y, TouchPhase phase)
        {
            mousePosition = new Vector3(x, y, 0);
            touches.Add(new Touch { position = mousePosition, phase = phase });
        }

        /// <summary>Host: a key down for the next frame.</summary>
        public static void Press(KeyCode key)
        {
            keys.Add(key);
        }

        internal static void EndFrame()
        {
            touches.Clear();
            keys.Clear();
        }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude, horizontalAccuracy;
        public double timestamp;
    }

    /// <summary>The host sets whether the user enabled it, the fix, or a status of Initializing or
    /// Failed that Start() and Stop() then leave as it is.</summary>
    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationInfo lastData { get; set; }
        public LocationServiceStatus status { get; set; }

        public void Start()
        {
            // Goes straight to Running within the call; Unity passes through Initializing first,
            // so a game polls for a while before a fix arrives.
            if (isEnabledByUser && status == LocationServiceStatus.Stopped)
                status = LocationServiceStatus.Running;
        }

        public void Stop()
        {
            if (status == LocationServiceStatus.Running)
                status = LocationServiceStatus.Stopped;
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            Console.WriteLine("open " + url);
        }

        /// <summary>Ends the host's run.</summary>
        public static void Quit()
        {
            Console.WriteLine("quit");
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    /// <summary>In memory; kept in the file the host opens, when it opens one.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static string file;

        public static void Open(string path)
        {
            file = path;
            prefs.Clear();
            if (File.Exists(path))
                foreach (string[] p in File.ReadAllLines(path).Select(l => l.Split('\t', 3)))
                    prefs[p[0]] = p[1] == "i" ? int.Parse(p[2]) : p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
        }

        public static void DeleteAll()
        {
            prefs.Clear();
            Save();
        }

        public static int GetInt(string key) => prefs.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static float GetFloat(string key) => prefs.TryGetValue(key, out object v) && v is float f ? f : 0;
        public static string GetString(string key) => prefs.TryGetValue(key, out object v) && v is string s ? s : string.Empty;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, object value)
        {
            prefs[key] = value;
            // Each Set rewrites the file at once, while Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            Save();
        }

        static void Save()
        {
            if (file != null)
                File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    public class Sprite : Object
    {
    }
}
