// Stand-ins for plug-ins named by the game: UberLogger (UberDebug, UberLogger.Logger), AOT (MonoPInvokeCallback), HSVPicker (ColorPicker), and namespaces named in usings only (DG.Tweening, UnityUIExtensions, UnityEngine.UI.Extensions, Mono.Data.Sqlite, Cysharp.Threading.Tasks).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UberLogger
{
    /// <summary>UberLogger's logger; the game only names it in an alias.</summary>
    public static class Logger { }
}

/// <summary>UberLogger's channel logging: to Unity's Debug log, channel in brackets.</summary>
public static class UberDebug
{
    public static void Log(string message, params object[] par) { Debug.Log(format(message, par)); }
    public static void LogWarning(string message, params object[] par) { Debug.LogWarning(format(message, par)); }
    public static void LogError(string message, params object[] par) { Debug.LogError(format(message, par)); }
    public static void LogChannel(string channel, string message, params object[] par) { Debug.Log("[" + channel + "] " + format(message, par)); }
    public static void LogChannel(UnityEngine.Object context, string channel, string message, params object[] par) { Debug.Log("[" + channel + "] " + format(message, par), context); }
    public static void LogWarningChannel(string channel, string message, params object[] par) { Debug.LogWarning("[" + channel + "] " + format(message, par)); }
    public static void LogErrorChannel(string channel, string message, params object[] par) { Debug.LogError("[" + channel + "] " + format(message, par)); }
    public static void LogTraceChannel(string channel, string message, params object[] par) { Debug.Log("[" + channel + "] " + format(message, par)); }
    static string format(string message, object[] par) { return par == null || par.Length == 0 ? message : string.Format(message, par); }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t) { }
    }
}

namespace HSVPicker
{
    [Serializable] public class ColorChangedEvent : UnityEvent<Color> { }
    [Serializable] public class HSVChangedEvent : UnityEvent<float, float, float> { }

    /// <summary>A colour picker that stores its colour; setting CurrentColor fires onValueChanged and onHSVChanged.</summary>
    public class ColorPicker : MonoBehaviour
    {
        [SerializeField] Color _color = Color.red;
        public ColorChangedEvent onValueChanged = new ColorChangedEvent();
        public HSVChangedEvent onHSVChanged = new HSVChangedEvent();

        public Color CurrentColor
        {
            get { return _color; }
            set
            {
                if (_color == value) return;
                _color = value;
                Color.RGBToHSV(_color, out float h, out float s, out float v);
                onValueChanged.Invoke(_color);
                onHSVChanged.Invoke(h, s, v);
            }
        }
    }
}

// Namespaces named in usings only. A compiled namespace exists only through a type in it, hence one
// internal placeholder each.
namespace DG.Tweening { internal static class NamespacePlaceholder { } }
namespace UnityUIExtensions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.UI.Extensions { internal static class NamespacePlaceholder { } }
namespace Mono.Data.Sqlite { internal static class NamespacePlaceholder { } }
namespace Cysharp.Threading.Tasks { internal static class NamespacePlaceholder { } }
