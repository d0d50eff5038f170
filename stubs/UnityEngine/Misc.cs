// Stand-in for the Unity engine (UnityEngine), not the real thing: time, logging, preferences,
// the system language, gizmos, the inspector attributes and the coroutine yield instructions.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    // Set by EngineLoop.Step
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    // Kept in memory for the run
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static void SetString(string key, string value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void DeleteKey(string key) { values.Remove(key); }

        internal static void Clear() { values.Clear(); }
    }

    // In the order of Application.codes
    public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }

    public static class Application
    {
        static readonly string[] codes = { "zh", "en", "fr", "de", "it", "ja", "ko", "pt", "ru", "es" };

        // The language of CultureInfo.CurrentUICulture
        public static SystemLanguage systemLanguage
        {
            get
            {
                int i = Array.IndexOf(codes, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
            }
        }
    }

    // Each drawing is appended to `drawn`, for the run to read
    public static class Gizmos
    {
        // kind "line": a = from, b = to; kind "wirecube": a = center, b = size
        public struct Drawing
        {
            public string kind;
            public Color color;
            public Vector3 a, b;
        }

        public static readonly List<Drawing> drawn = new List<Drawing>();

        public static Color color { get; set; } = White;

        static Color White { get { return new Color { r = 1f, g = 1f, b = 1f, a = 1f }; } }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            drawn.Add(new Drawing { kind = "line", color = color, a = from, b = to });
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            drawn.Add(new Drawing { kind = "wirecube", color = color, a = center, b = size });
        }

        internal static void Clear()
        {
            drawn.Clear();
            color = White;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    // Resumes the coroutine in the first frame whose Time.time reaches the time of the yield plus `seconds`
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Resumes the coroutine in the next frame
    public sealed class WaitForEndOfFrame { }

    // The handle StartCoroutine returns
    public sealed class Coroutine
    {
        internal Coroutine() { }
    }
}
