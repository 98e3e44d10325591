using System;

namespace BJSYGameCore
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// The type's attribute of type T (from its base types too if inherit), or null.
        /// </summary>
        public static T getAttribute<T>(this Type type, bool inherit) where T : Attribute
        {
            return Attribute.GetCustomAttribute(type, typeof(T), inherit) as T;
        }
    }
}
