using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tests.Editors
{
    /// <summary>
    /// Builds views as a scene holds them: each serialized field of a component that refers to a
    /// GameObject or a component gets a child object of the field's name holding it, and so on
    /// down the children. Also reads private members and raises a view's events.
    /// </summary>
    static class Views
    {
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A new object under parent (inactive until the caller activates the root) holding T with
        /// its serialized references filled.
        /// </summary>
        public static T build<T>(Transform parent, string name = null) where T : Component
        {
            return (T)build(typeof(T), parent, name ?? typeof(T).Name, new List<Type>());
        }

        public static void fill(Component component)
        {
            fill(component, new List<Type> { component.GetType() });
        }

        static Component build(Type type, Transform parent, string name, List<Type> ancestors)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            else
                go.SetActive(false);
            var component = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
            fill(component, ancestors.Append(type).ToList());
            return component;
        }

        static void fill(Component component, List<Type> ancestors)
        {
            foreach (var (path, field) in boundPaths(component.GetType()))
            {
                var target = component.transform;
                foreach (var part in path.Split('/').Where(p => p != "." && p != ""))
                {
                    var next = target.Find(part);
                    if (next == null)
                    {
                        var go = new GameObject(part);
                        go.transform.SetParent(target, false);
                        next = go.transform;
                    }
                    target = next;
                }
                var fieldType = field.FieldType;
                if (fieldType == typeof(GameObject) || fieldType == typeof(Transform) || target.GetComponent(fieldType) != null ||
                    !typeof(Component).IsAssignableFrom(fieldType) || fieldType.IsAbstract || ancestors.Contains(fieldType) || ancestors.Count >= 16)
                    continue;
                fill(target.gameObject.AddComponent(fieldType), ancestors.Append(fieldType).ToList());
            }
            for (var t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(ALL | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
                        continue;
                    var value = field.GetValue(component);
                    var fieldType = field.FieldType;
                    if (fieldType.IsArray && value == null)
                        field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) && value == null)
                        field.SetValue(component, Activator.CreateInstance(fieldType));
                    if (!(value == null || (value is Object o && o == null)))
                        continue;
                    var name = field.Name.TrimStart('_');
                    if (name.StartsWith("m_")) name = name.Substring(2);
                    if (fieldType == typeof(GameObject))
                    {
                        var child = new GameObject(name);
                        child.transform.SetParent(component.transform, false);
                        field.SetValue(component, child);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && ancestors.Count < 16 && !ancestors.Contains(fieldType) &&
                        // managers and the scene's root controller are the scene's own, found by lookup
                        !typeof(BJSYGameCore.Manager).IsAssignableFrom(fieldType) && !typeof(Controllers.SceneCtrl).IsAssignableFrom(fieldType))
                    {
                        field.SetValue(component, build(fieldType, component.transform, name, ancestors));
                    }
                }
            }
        }

        /// <summary>
        /// The children a view binds itself to by path (autoBind and the like): each string the
        /// binding method loads, paired with the field it then stores.
        /// </summary>
        static IEnumerable<(string path, FieldInfo field)> boundPaths(Type type)
        {
            foreach (var method in type.GetMethods(ALL | BindingFlags.DeclaredOnly).Where(m => (m.Name == "autoBind" || m.Name == "autoInit" || m.Name == "init") && m.GetParameters().Length == 0))
            {
                var il = method.GetMethodBody()?.GetILAsByteArray();
                if (il == null)
                    continue;
                string path = null;
                for (int i = 0; i + 4 < il.Length; i++)
                {
                    // ldstr (0x72) takes a string token (0x70......), stfld (0x7D) a field token (0x04......)
                    if (il[i] == 0x72 && il[i + 4] == 0x70)
                        path = method.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
                    else if (il[i] == 0x7D && il[i + 4] == 0x04 && path != null)
                    {
                        FieldInfo field = null;
                        try { field = method.Module.ResolveField(BitConverter.ToInt32(il, i + 1)); } catch (ArgumentException) { }
                        if (field != null && field.DeclaringType.IsAssignableFrom(type))
                            yield return (path, field);
                        path = null;
                    }
                }
            }
        }

        public static T get<T>(object target, string member)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(member, ALL | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(target);
                var property = t.GetProperty(member, ALL | BindingFlags.DeclaredOnly);
                if (property != null)
                    return (T)property.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        public static void set(object target, string member, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(member, ALL | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>
        /// Raises the view's event as the view itself does; returns what the handler returns.
        /// </summary>
        public static object raise(object view, string eventName, params object[] args)
        {
            var handler = get<Delegate>(view, eventName);
            Assert(handler != null, $"nothing listens to {view.GetType().Name}.{eventName}");
            return handler.DynamicInvoke(args);
        }

        /// <summary>
        /// Calls a method, private or not, by name; returns what it returns.
        /// </summary>
        public static object call(object target, string method, params object[] args)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(ALL | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m != null)
                    return m.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }
    }
}
