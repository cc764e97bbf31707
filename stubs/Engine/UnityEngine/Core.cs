// Stand-ins for Unity's small services: Time, Debug (to stderr), Random (System.Random),
// Application (host settings; OpenURL prints "open <url>"), PlayerPrefs (a JSON file whose path
// the host sets) and the attributes the game uses.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static bool quiet;
        static void Write(string level, object message)
        {
            if (!quiet || level == "error") Console.Error.WriteLine("[" + level + "] " + message);
        }
        public static void Log(object message) => Write("log", message);
        public static void Log(object message, Object context) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Write("error", message);
        public static void LogError(object message, Object context) => Write("error", message);
        /// <summary>
        /// Does nothing here, while Unity pauses the Editor.
        /// </summary>
        public static void Break() { }
    }

    public static class Random
    {
        public static System.Random generator = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        /// <summary>
        /// Never returns max, because NextDouble stays below 1. Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Application
    {
        public static string version = "1.0";
        public static string absoluteURL = "";
        public static void OpenURL(string url) => Console.WriteLine("open " + url);
    }

    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>Where the prefs are kept; what the file holds is read at once.</summary>
        public static string FilePath
        {
            get => path;
            set
            {
                path = value;
                values = path != null && File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                    : new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Runs after every change and is private. Unity writes prefs on quit or when its public
        /// PlayerPrefs.Save is called.
        /// </summary>
        static void Save()
        {
            if (path != null) File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { values[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { values[key] = (double)value; Save(); }
        public static void SetString(string key, string value) { values[key] = value; Save(); }
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } public SpaceAttribute() { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
