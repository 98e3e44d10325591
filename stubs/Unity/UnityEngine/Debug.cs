// Stand-in for UnityEngine.Debug (to the console, and raised to Application.logMessageReceived) and UnityEngine.Random (seeded; Range int max exclusive, float max inclusive).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object _lock = new object();
        /// <summary>
        /// This is always true here, while Unity gives false in release (non-development) player
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        /// <summary>
        /// The context object is never used here. Unity uses it to highlight that object in the
        /// Editor console.
        /// </summary>
        static void write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (_lock)
            {
                var w = type == LogType.Log ? Console.Out : Console.Error;
                w.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
            }
            Application.raiseLog(text, type == LogType.Exception || type == LogType.Error ? new StackTrace(2, true).ToString() : "", type);
        }
        public static void Log(object message) { write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { write(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { write(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { write(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { write(LogType.Error, string.Format(format, args), null); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { write(LogType.Exception, exception, context); }
        public static void LogAssertion(object message) { write(LogType.Assert, message, null); }
        public static void Assert(bool condition) { if (!condition) write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) write(LogType.Assert, message, null); }
        /// <summary>
        /// Break and both DrawLine overloads do nothing here. Unity pauses the Editor and draws the
        /// line in the Scene view.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Random
    {
        static System.Random _rng = new System.Random();

        public static void InitState(int seed) { _rng = new System.Random(seed); }
        [Obsolete] public static int seed { get { return 0; } set { InitState(value); } }
        /// <summary>
        /// The value comes from NextDouble, so it never reaches 1. Unity's Random.value includes 1.
        /// </summary>
        public static float value { get { return (float)_rng.NextDouble(); } }
        /// <summary>Float range: min and max both inclusive, as Unity.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            double d = _rng.Next(0, 16777217) / 16777216.0;
            return (float)(minInclusive + (maxInclusive - minInclusive) * d);
        }
        /// <summary>Int range: max exclusive (answers min when max &lt;= min), as Unity.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return _rng.Next(minInclusive, maxExclusive);
        }
        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
        public static Vector3 onUnitSphere
        {
            get { float z = Range(-1f, 1f), a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(1f - z * z); return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z); }
        }
        public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
        public static Color ColorHSV() { return Color.HSVToRGB(value, value, value); }
    }
}
