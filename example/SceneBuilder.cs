using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Makes a scene's objects as Unity loads them from the scene file. The scene's shared objects
    /// (managers, pages, controllers) are made first; then every component gets what its scene
    /// entry holds: the children its autoBind finds by path, and for each serialized field a
    /// shared object of that type, the owner it sits under, or else a new child of the field's
    /// name; arrays and lists are empty, strings "" and [Serializable] values new, as Unity
    /// deserializes them. Children are UI objects (RectTransform); a button has its label. Art
    /// (sprites, clips, materials) stays missing.
    /// </summary>
    public class SceneBuilder
    {
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const int MAX_DEPTH = 12;
        static readonly string[] bindingMethods = { "autoBind", "autoInit", "init", "Awake", "Start" };

        readonly List<GameObject> _roots = new List<GameObject>();
        readonly Dictionary<Type, Component> _shared = new Dictionary<Type, Component>();
        // what the scene holds that its code doesn't tell, by the field's declaring type and name
        readonly Dictionary<(Type, string), Type> _itemViews = new Dictionary<(Type, string), Type>();
        readonly Dictionary<(Type, string), (int count, string parent)> _arrays = new Dictionary<(Type, string), (int, string)>();
        readonly Dictionary<(Type, string), string> _places = new Dictionary<(Type, string), string>();
        readonly Dictionary<Type, Type> _oneUnder = new Dictionary<Type, Type>();

        /// <summary>
        /// A new root object (inactive until activate) holding a shared T.
        /// </summary>
        public Component root(Type type, string name = null)
        {
            var go = new GameObject(name ?? type.Name);
            go.SetActive(false);
            _roots.Add(go);
            return share(go.AddComponent(type));
        }

        public T root<T>(string name = null) where T : Component
        {
            return (T)root(typeof(T), name);
        }

        /// <summary>
        /// A new child object holding a shared T.
        /// </summary>
        public T child<T>(Component parent, string name = null) where T : Component
        {
            return (T)share(newChild(parent.transform, name ?? typeof(T).Name).AddComponent(typeof(T)));
        }

        /// <summary>
        /// Makes the components of the game's own types that owner's autoBind and serialized fields
        /// hold, one of a type, as shared objects (pages of a page group, controllers of a scene
        /// controller).
        /// </summary>
        public void shareFields(Component owner)
        {
            var types = serializedFields(owner.GetType()).Select(f => f.FieldType).ToList();
            bool shares(Type type) => isBuilt(type) && type.Assembly != typeof(Component).Assembly && types.Count(t => t == type) <= 1 && !_shared.ContainsKey(type);
            foreach (var (path, field) in boundPaths(owner.GetType()))
                if (shares(field.FieldType) && isMissing(field.GetValue(owner)))
                    field.SetValue(owner, share(ensure(at(owner.transform, path == "" ? childName(field) : path), field.FieldType)));
            foreach (var field in serializedFields(owner.GetType()))
                if (shares(field.FieldType) && isMissing(field.GetValue(owner)))
                    field.SetValue(owner, share(newChild(owner.transform, childName(field)).AddComponent(field.FieldType)));
        }

        /// <summary>
        /// Fills every shared object and what it holds.
        /// </summary>
        public void fill()
        {
            foreach (var component in _shared.Values.Distinct().ToList())
                fill(component, new List<Component> { component });
        }

        /// <summary>
        /// Activates the roots in the order they were made, which runs their Awake.
        /// </summary>
        public void activate()
        {
            foreach (var go in _roots)
                go.SetActive(true);
        }

        /// <summary>
        /// Sets a serialized field of component to a value its scene entry holds.
        /// </summary>
        public static void set(Component component, string field, object value)
        {
            fieldOf(component, field).SetValue(component, value);
        }

        /// <summary>
        /// The value of a serialized field of component.
        /// </summary>
        public static T get<T>(Component component, string field)
        {
            return (T)fieldOf(component, field).GetValue(component);
        }

        static FieldInfo fieldOf(Component component, string field)
        {
            for (var t = component.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, ALL | BindingFlags.DeclaredOnly) is FieldInfo f)
                    return f;
            throw new MissingFieldException(component.GetType().Name, field);
        }

        /// <summary>
        /// The item view that the template of owner's field (an element list, a virtual list, a
        /// dropdown) holds.
        /// </summary>
        public void item<T>(string field, Type view)
        {
            _itemViews[(typeof(T), field)] = view;
        }

        /// <summary>
        /// Owner's array field holds count items, under the object of its field parent.
        /// </summary>
        public void items<T>(string field, int count, string parent)
        {
            _arrays[(typeof(T), field)] = (count, parent);
        }

        /// <summary>
        /// Owner's field is on the object of its other field on ("." for its own object).
        /// </summary>
        public void place<T>(string field, string on)
        {
            _places[(typeof(T), field)] = on;
        }

        /// <summary>
        /// Under each owner of kind K, the fields of type T refer to one object, the first made there.
        /// </summary>
        public void oneUnder<T, K>()
        {
            _oneUnder[typeof(T)] = typeof(K);
        }

        /// <summary>
        /// Makes component a shared object of the scene (what its fields of that type refer to).
        /// </summary>
        public Component share(Component component)
        {
            _shared.TryAdd(component.GetType(), component);
            return component;
        }

        void fill(Component component, List<Component> owners)
        {
            foreach (var (path, field) in boundPaths(component.GetType()))
            {
                // what the code looks for in its children when the field is empty is the scene's shared object of the type
                var target = _places.TryGetValue((field.DeclaringType, field.Name), out var on) ? place(component, on, owners)
                    : path == "" && _shared.TryGetValue(field.FieldType, out var shared) ? shared.transform : at(component.transform, path == "" ? childName(field) : path);
                object value = field.FieldType == typeof(GameObject) ? target.gameObject
                    : field.FieldType == typeof(Transform) ? target
                    : isBuilt(field.FieldType) && owners.Count < MAX_DEPTH && !owners.Any(o => o.GetType() == field.FieldType) ? ensure(target, field.FieldType, owners)
                    : null;
                if (value != null && isMissing(field.GetValue(component)))
                    field.SetValue(component, value);
            }
            foreach (var field in serializedFields(component.GetType()).OrderBy(f => _places.ContainsKey((f.DeclaringType, f.Name))))
            {
                var value = field.GetValue(component);
                var type = field.FieldType;
                var key = (field.DeclaringType, field.Name);
                if (_arrays.TryGetValue(key, out var array) && (value == null || value is Array { Length: 0 }))
                {
                    var parent = place(component, array.parent, owners);
                    var items = Array.CreateInstance(type.GetElementType(), array.count);
                    for (int i = 0; i < array.count; i++)
                        items.SetValue(ensure(newChild(parent, childName(field) + i).transform, type.GetElementType(), owners), i);
                    field.SetValue(component, items);
                    continue;
                }
                if (!isMissing(value))
                    continue;
                if (_places.TryGetValue(key, out var on) && typeof(Component).IsAssignableFrom(type))
                    field.SetValue(component, ensure(place(component, on, owners), type, owners));
                else if (type == typeof(GameObject))
                    field.SetValue(component, newChild(component.transform, childName(field)));
                else if (typeof(Transform).IsAssignableFrom(type))
                    field.SetValue(component, ensure(newChild(component.transform, childName(field)).transform, type));
                else if (typeof(Component).IsAssignableFrom(type))
                    field.SetValue(component, reference(component, field, owners));
                else if (plainValue(type, owners.Count) is object plain)
                    field.SetValue(component, plain);
                holdItem(component, field, owners);
            }
        }

        /// <summary>
        /// The object of component's field on ("." for its own), made first where missing.
        /// </summary>
        Transform place(Component component, string on, List<Component> owners)
        {
            if (on == ".")
                return component.transform;
            var field = serializedFields(component.GetType()).First(f => f.Name == on);
            if (isMissing(field.GetValue(component)))
                field.SetValue(component, field.FieldType == typeof(GameObject) ? newChild(component.transform, childName(field))
                    : (object)ensure(newChild(component.transform, childName(field)).transform, field.FieldType, owners));
            var value = field.GetValue(component);
            return value is GameObject go ? go.transform : ((Component)value).transform;
        }

        /// <summary>
        /// What Unity gives an empty serialized field that is no object: "", an empty array or
        /// list, or a new [Serializable] value with its own such fields made too.
        /// </summary>
        static object plainValue(Type type, int depth)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type) || !type.IsClass || type.IsAbstract || !type.IsDefined(typeof(SerializableAttribute), false)
                || typeof(Delegate).IsAssignableFrom(type) || type.GetConstructor(ALL, null, Type.EmptyTypes, null) == null || depth >= MAX_DEPTH)
                return null;
            var value = Activator.CreateInstance(type, true);
            foreach (var field in serializedFields(type))
                if (field.GetValue(value) == null && plainValue(field.FieldType, depth + 1) is object inner)
                    field.SetValue(value, inner);
            return value;
        }

        /// <summary>
        /// A list's item template (an element list's template, a virtual list's cell, a dropdown's
        /// or a menu's template, or a field named ...Template) holds, inactive, the item view the
        /// panel's code takes from its items, as the item prefab does: the one the scene names, else
        /// the one read from the panel's code.
        /// </summary>
        void holdItem(Component panel, FieldInfo field, List<Component> owners)
        {
            var value = field.GetValue(panel);
            _itemViews.TryGetValue((field.DeclaringType, field.Name), out var named);
            var template = value is UI.ElementList list ? list.getTemplate()
                : value is BJSYGameCore.UI.VirtualListLayoutGroup cells ? cells.cellPrefab
                : value is BJSYGameCore.UI.MultiSelectDropdown dropdown ? dropdown.template
                : !field.Name.EndsWith("Template") && !(panel is BJSYGameCore.UI.DropdownMenu) ? null
                : value is GameObject go ? go.transform : value as Transform;
            var item = template == null || owners.Count >= MAX_DEPTH ? null : named ?? (value is UI.ElementList || field.Name.EndsWith("Template") ? itemType(panel.GetType(), field.Name) : null);
            if (item == null || owners.Any(o => o.GetType() == item) || template.GetComponent(item) != null)
                return;
            // a menu's list template holds its item (a button with its label), a list's template is its item
            ensure(panel is BJSYGameCore.UI.DropdownMenu ? newChild(template, "Item").transform : template, item, owners);
            template.gameObject.SetActive(false);
        }

        /// <summary>
        /// Of the game's views the panel's code takes with GetComponent, the one whose name shares
        /// the most words with the field's name (the only one, if it is alone).
        /// </summary>
        static Type itemType(Type panel, string field)
        {
            var generic = new[] { "list", "item", "element", "template", "root" };
            var words = System.Text.RegularExpressions.Regex.Matches(field, "[A-Z]?[a-z]+").Select(m => m.Value.ToLower())
                .Where(w => w.Length > 1 && !generic.Contains(w)).ToList();
            var views = new HashSet<Type>();
            foreach (var t in panel.GetNestedTypes(ALL).Prepend(panel))
                foreach (var method in t.GetMethods(ALL | BindingFlags.DeclaredOnly))
                {
                    var il = method.GetMethodBody()?.GetILAsByteArray();
                    for (int i = 0; il != null && i + 4 < il.Length; i++)
                        // call/callvirt (0x28/0x6F) of a generic method instance (0x2B) token
                        if ((il[i] == 0x28 || il[i] == 0x6F) && il[i + 4] == 0x2B && resolve(method, BitConverter.ToInt32(il, i + 1)) is MethodInfo m
                            && m.Name.StartsWith("GetComponent") && m.GetGenericArguments()[0] is Type c && isBuilt(c) && c.Assembly == panel.Assembly)
                            views.Add(c);
                }
            return views.OrderByDescending(v => words.Count(w => v.Name.ToLower().Contains(w)))
                .FirstOrDefault(v => views.Count == 1 || words.Any(w => v.Name.ToLower().Contains(w)));
        }

        /// <summary>
        /// What a component field refers to: the shared object of its type, else the owner it sits
        /// under, else a new child (none past the depth limit or for an abstract type).
        /// </summary>
        Component reference(Component component, FieldInfo field, List<Component> owners)
        {
            var type = field.FieldType;
            if (_shared.TryGetValue(type, out var shared))
                return shared;
            var owner = owners.LastOrDefault(o => type.IsInstanceOfType(o));
            if (owner != null)
                return owner;
            if (_oneUnder.TryGetValue(type, out var kind) && owners.LastOrDefault(o => kind.IsInstanceOfType(o)) is Component scope && scope.GetComponentInChildren(type, true) is Component one)
                return one;
            if (!isBuilt(type) || owners.Count >= MAX_DEPTH)
                return null;
            return ensure(newChild(component.transform, childName(field)).transform, type, owners);
        }

        Component ensure(Transform target, Type type, List<Component> owners = null)
        {
            if (type == typeof(Transform))
                return target;
            var existing = target.GetComponent(type);
            if (existing != null)
                return existing;
            var added = target.gameObject.AddComponent(type);
            // a button as Unity makes it, with its image and its label
            if (added is UnityEngine.UI.Button button)
            {
                button.targetGraphic = target.GetComponent<UnityEngine.UI.Image>() ?? target.gameObject.AddComponent<UnityEngine.UI.Image>();
                newChild(target, "Text").AddComponent<UnityEngine.UI.Text>();
            }
            if (owners != null)
                fill(added, owners.Append(added).ToList());
            return added;
        }

        static bool isBuilt(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters;
        }

        static bool isMissing(object value)
        {
            return value == null || (value is Object o && o == null);
        }

        static GameObject newChild(Transform parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// The object at a path of child names under parent, made where missing.
        /// </summary>
        static Transform at(Transform parent, string path)
        {
            foreach (var name in path.Split('/').Where(p => p != "" && p != "."))
                parent = parent.Find(name) ?? newChild(parent, name).transform;
            return parent;
        }

        static string childName(FieldInfo field)
        {
            var name = field.Name.TrimStart('_');
            return name.StartsWith("m_") ? name.Substring(2) : name;
        }

        static IEnumerable<FieldInfo> serializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var field in t.GetFields(ALL | BindingFlags.DeclaredOnly))
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)) && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        yield return field;
        }

        /// <summary>
        /// The children a view binds in its autoBind (autoInit, init, Awake, Start), each paired
        /// with the field the result is stored in (or the property it sets): the path given to Transform.Find or
        /// TransformHelper.findByPath, "." for its own GetComponent, "" for its own
        /// GetComponentInChildren (a child of the field's name).
        /// </summary>
        static IEnumerable<(string path, FieldInfo field)> boundPaths(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var method in t.GetMethods(ALL | BindingFlags.DeclaredOnly))
                {
                    if (!bindingMethods.Contains(method.Name) || method.GetParameters().Length != 0)
                        continue;
                    var il = method.GetMethodBody()?.GetILAsByteArray();
                    if (il == null)
                        continue;
                    string text = null, path = null;
                    for (int i = 0; i + 4 < il.Length; i++)
                    {
                        int token = BitConverter.ToInt32(il, i + 1);
                        // ldstr (0x72) of a string (0x70) token; call/callvirt (0x28/0x6F) of a method
                        // (0x06, 0x0A, generic 0x2B) token, "this." being ldarg.0 (0x02); stfld (0x7D) of a field (0x04) token
                        if (il[i] == 0x72 && il[i + 4] == 0x70)
                            text = method.Module.ResolveString(token);
                        else if ((il[i] == 0x28 || il[i] == 0x6F) && (il[i + 4] == 0x0A || il[i + 4] == 0x06 || il[i + 4] == 0x2B) && resolve(method, token) is MethodBase m)
                        {
                            if (text != null && (m.Name == "Find" && m.DeclaringType == typeof(Transform) || m.Name == "findByPath"))
                                path = path == null ? text : path + "/" + text;
                            else if (path != null && m.Name.StartsWith("set_") && backingField(type, m.Name.Substring(4)) is FieldInfo backing)
                            {
                                yield return (path, backing);
                                path = null;
                            }
                            else if (path == null && i > 0 && il[i - 1] == 0x02 && m.IsGenericMethod && (m.Name == "GetComponent" || m.Name == "GetComponentInChildren"))
                                path = m.Name == "GetComponent" ? "." : "";
                            text = null;
                        }
                        else if (il[i] == 0x7D && il[i + 4] == 0x04 && path != null)
                        {
                            if (resolve(method, token) is FieldInfo field)
                                yield return (path, field);
                            path = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The serialized field behind a property.
        /// </summary>
        static FieldInfo backingField(Type type, string property)
        {
            return serializedFields(type).FirstOrDefault(f => f.Name == "_" + property || f.Name == "m_" + property);
        }

        static MemberInfo resolve(MethodInfo method, int token)
        {
            try
            {
                return method.Module.ResolveMember(token, method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null, null);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
