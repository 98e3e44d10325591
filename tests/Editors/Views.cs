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

        /// <summary>
        /// Fills only the named serialized fields of the component.
        /// </summary>
        public static void fill(Component component, params string[] fields)
        {
            foreach (var name in fields)
            {
                var field = component.GetType().GetField(name, ALL);
                if (field.FieldType == typeof(GameObject))
                {
                    var go = new GameObject(name.TrimStart('_'));
                    go.transform.SetParent(component.transform, false);
                    field.SetValue(component, go);
                }
                else
                    field.SetValue(component, build(field.FieldType, component.transform, name.TrimStart('_'), new List<Type> { component.GetType() }));
            }
        }

        static Component build(Type type, Transform parent, string name, List<Type> ancestors)
        {
            var go = new GameObject(name);
            // views are UI objects, laid out by rect transforms
            go.AddComponent<RectTransform>();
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
            fillFields(component, ancestors);
            // the dropdown of a multi-select dropdown opens its own list from its template
            if (component is UI.MultiInputDropdown multi && get<Component>(multi, "_dropdown") is Component dropdown &&
                get<RectTransform>(dropdown, "_template") is RectTransform template && template.GetComponent<UI.MultiDropdownList>() == null)
                fill(template.gameObject.AddComponent<UI.MultiDropdownList>(), ancestors);
        }

        static void fillFields(Component component, List<Type> ancestors)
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
                        go.AddComponent<RectTransform>();
                        go.transform.SetParent(target, false);
                        next = go.transform;
                    }
                    target = next;
                }
                var fieldType = field.FieldType;
                if (fieldType == typeof(GameObject))
                    field.SetValue(component, target.gameObject);
                else if (fieldType == typeof(Transform))
                    field.SetValue(component, target);
                else if (typeof(Component).IsAssignableFrom(fieldType) && (target.GetComponent(fieldType) != null || fieldType.IsAbstract || ancestors.Contains(fieldType) || ancestors.Count >= 16))
                    field.SetValue(component, target.GetComponent(fieldType));
                else if (typeof(Component).IsAssignableFrom(fieldType))
                {
                    var bound = target.gameObject.AddComponent(fieldType);
                    field.SetValue(component, bound);
                    fill(bound, ancestors.Append(fieldType).ToList());
                }
            }
            for (var t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(ALL | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
                        continue;
                    var value = field.GetValue(component);
                    var fieldType = field.FieldType;
                    if (value == null && fieldType.IsClass && !fieldType.IsAbstract && !typeof(Object).IsAssignableFrom(fieldType) &&
                        fieldType.IsSerializable && fieldType.GetConstructor(Type.EmptyTypes) != null && fieldType != typeof(string))
                    {
                        // the serializer makes every serializable value a scene holds (events and the like)
                        field.SetValue(component, Activator.CreateInstance(fieldType));
                        continue;
                    }
                    if (fieldType.IsArray && value == null)
                        field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) && value == null)
                        field.SetValue(component, Activator.CreateInstance(fieldType));
                    if (!(value == null || (value is Object o && o == null)))
                        continue;
                    var name = field.Name.TrimStart('_');
                    if (name.StartsWith("m_")) name = name.Substring(2);
                    if (field.Name.StartsWith("m_as_") && typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                    {
                        // generated views name a component of their own object m_as_<Type>
                        field.SetValue(component, component.GetComponent(fieldType) ?? component.gameObject.AddComponent(fieldType));
                    }
                    else if (fieldType == typeof(GameObject))
                    {
                        var child = new GameObject(name);
                        child.transform.SetParent(component.transform, false);
                        field.SetValue(component, child);
                    }
                    else if ((fieldType == typeof(RectTransform) || fieldType == typeof(Transform)) && name.EndsWith("Template") &&
                        itemType(component.GetType(), name) is Type item && !ancestors.Contains(item))
                    {
                        // an item template holds the view the panel takes from its items, as the item prefab does
                        var built = build(item, component.transform, name, ancestors);
                        built.gameObject.SetActive(false);
                        field.SetValue(component, fieldType == typeof(RectTransform) ? built.transform as RectTransform ?? built.gameObject.AddComponent<RectTransform>() : built.transform);
                    }
                    else if (fieldType == typeof(UI.ElementList) && itemType(component.GetType(), name) is Type listItem && !ancestors.Contains(listItem))
                    {
                        var list = (UI.ElementList)build(fieldType, component.transform, name, ancestors);
                        set(list, "_listRoot", list.transform as RectTransform ?? list.gameObject.AddComponent<RectTransform>());
                        var built = build(listItem, list.transform, listItem.Name, ancestors);
                        built.gameObject.SetActive(false);
                        set(list, "_template", built.transform as RectTransform ?? built.gameObject.AddComponent<RectTransform>());
                        field.SetValue(component, list);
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
        /// The view an item template or element list of the panel holds: of the components the
        /// panel's code takes with GetComponent, the one whose name shares the most words with the
        /// field's name.
        /// </summary>
        static Type itemType(Type panel, string field)
        {
            var generic = new[] { "list", "item", "element", "template", "root" };
            var words = System.Text.RegularExpressions.Regex.Matches(field, "[A-Za-z][a-z]+")
                .Select(m => m.Value.ToLower().TrimEnd('s')).Where(w => w.Length > 1 && !generic.Contains(w)).ToArray();
            // ties go to the plainer name: a "custom property list" holds property items, not property modifier items
            return components(panel).OrderByDescending(t => words.Count(w => t.Name.ToLower().Contains(w)))
                .ThenBy(t => t.Name.Count(char.IsUpper))
                .FirstOrDefault(t => words.Any(w => t.Name.ToLower().Contains(w)) || components(panel).Count() == 1);
        }

        static IEnumerable<Type> components(Type panel)
        {
            var found = new HashSet<Type>();
            foreach (var t in new[] { panel }.Concat(panel.GetNestedTypes(ALL)))
                foreach (var method in t.GetMethods(ALL | BindingFlags.DeclaredOnly))
                {
                    var il = method.GetMethodBody()?.GetILAsByteArray();
                    for (int i = 0; il != null && i + 4 < il.Length; i++)
                    {
                        // call/callvirt of a generic method instance (token 0x2B......)
                        if ((il[i] != 0x28 && il[i] != 0x6F) || il[i + 4] != 0x2B)
                            continue;
                        try
                        {
                            var m = method.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1));
                            if (m.Name.StartsWith("GetComponent") && m.IsGenericMethod && m.GetGenericArguments()[0] is Type c &&
                                typeof(Component).IsAssignableFrom(c) && !typeof(Transform).IsAssignableFrom(c) && c.Namespace == "UI")
                                found.Add(c);
                        }
                        catch (ArgumentException) { }
                    }
                }
            return found;
        }

        /// <summary>
        /// Sets the view's template field to an inactive item holding T, as the item prefab does.
        /// </summary>
        public static T template<T>(Component view, string field) where T : Component
        {
            var item = build<T>(view.transform, typeof(T).Name);
            item.gameObject.SetActive(false);
            set(view, field, item.transform as RectTransform ?? item.gameObject.AddComponent<RectTransform>());
            return item;
        }

        /// <summary>
        /// Gives an element list an item template holding T, as the list's prefab does.
        /// </summary>
        public static T template<T>(UI.ElementList list) where T : Component
        {
            var item = build<T>(list.transform, typeof(T).Name);
            item.gameObject.SetActive(false);
            set(list, "_template", item.transform as RectTransform ?? item.gameObject.AddComponent<RectTransform>());
            if (get<RectTransform>(list, "_listRoot") == null)
                set(list, "_listRoot", list.transform as RectTransform ?? list.gameObject.AddComponent<RectTransform>());
            return item;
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
                var parts = new List<string>();
                bool getComponent = false;
                for (int i = 0; i + 4 < il.Length; i++)
                {
                    // ldstr (0x72) takes a string token (0x70......), stfld (0x7D) a field token
                    // (0x04......); the strings before a store are the steps of a Find chain, and
                    // a GetComponent with no Find before it is the object's own component
                    if (il[i] == 0x72 && il[i + 4] == 0x70)
                        parts.Add(method.Module.ResolveString(BitConverter.ToInt32(il, i + 1)));
                    else if ((il[i] == 0x28 || il[i] == 0x6F) && il[i + 4] == 0x2B)
                    {
                        try { getComponent |= method.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1)).Name.StartsWith("GetComponent"); } catch (ArgumentException) { }
                    }
                    else if (il[i] == 0x7D && il[i + 4] == 0x04)
                    {
                        FieldInfo field = null;
                        try { field = method.Module.ResolveField(BitConverter.ToInt32(il, i + 1)); } catch (ArgumentException) { }
                        if (field != null && (parts.Count > 0 || getComponent) && field.DeclaringType.IsAssignableFrom(type))
                            yield return (string.Join("/", parts), field);
                        parts.Clear();
                        getComponent = false;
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
