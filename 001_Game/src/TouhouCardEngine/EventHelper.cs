using System;
using System.Collections.Generic;

namespace TouhouCardEngine
{
    /// <summary>
    /// Names of the built-in events: the class name without "Define" ("DamageEventDefine" is
    /// "DamageEvent"), and the names of the moments before and after one.
    /// </summary>
    public static class EventHelper
    {
        const string DEFINE_SUFFIX = "Define";

        public static string getName(Type eventDefineType)
        {
            var name = eventDefineType.Name;
            if (name.EndsWith(DEFINE_SUFFIX) && name.Length > DEFINE_SUFFIX.Length)
                return name.Substring(0, name.Length - DEFINE_SUFFIX.Length);
            return name;
        }
        public static string getName(EventDefine define)
        {
            return getName(define.GetType());
        }
        /// <summary>
        /// The name of the moment before the event, e.g. "BeforeDamageEvent".
        /// </summary>
        public static string getNameBefore(string eventName)
        {
            return "Before" + eventName;
        }
        /// <summary>
        /// The name of the moment after the event, e.g. "AfterDamageEvent".
        /// </summary>
        public static string getNameAfter(string eventName)
        {
            return "After" + eventName;
        }
        /// <summary>
        /// The one define of a built-in event type the running games share.
        /// </summary>
        internal static T getDefine<T>() where T : EventDefine, new()
        {
            lock (_defines)
            {
                if (!_defines.TryGetValue(typeof(T), out var define))
                {
                    define = new T();
                    _defines.Add(typeof(T), define);
                }
                return (T)define;
            }
        }
        static readonly Dictionary<Type, EventDefine> _defines = new Dictionary<Type, EventDefine>();
    }
}
