// Stand-in for Unity's Instantiate: copies an object tree with its components' serialized fields; references into the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.isAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (ReferenceEquals(srcGo, null) && original is Component comp) srcGo = comp.gameObject;
            if (ReferenceEquals(srcGo, null))
            {
                // A plain asset (Sprite, Texture2D, ScriptableObject...): a field copy.
                var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map0[original] = copy;
                copyFields(original, copy, map0, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Lifecycle.suspended++;
            try
            {
                clone = cloneTree(srcGo, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src && !(src is Transform))
                        copyFields(src, pair.Value, map, isStandIn(src.GetType()));
                clone.name = srcGo.name + "(Clone)";
                clone._activeSelf = srcGo._activeSelf;
                Transform ct = clone.transform;
                if (!ReferenceEquals(parent, null))
                {
                    ct.detach();
                    clone._scene = null;
                    ct._parent = parent;
                    parent._children.Add(ct);
                    if (worldPositionStays) { ct.position = srcGo.transform.position; ct.rotation = srcGo.transform.rotation; }
                }
                else
                {
                    ct.m_LocalPosition = srcGo.transform.position;
                    ct.m_LocalRotation = srcGo.transform.rotation;
                }
                if (position.HasValue) ct.position = position.Value;
                if (rotation.HasValue) ct.rotation = rotation.Value;
            }
            finally { Lifecycle.suspended--; }
            Lifecycle.refreshTree(clone);
            if (original is GameObject) return clone;
            return (Object)map[original];
        }

        static GameObject cloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            Transform t = src.transform is RectTransform ? Lifecycle.ensureRectTransform(go) : go.transform;
            t.copyFrom(src.transform);
            map[src.transform] = t;
            if (!ReferenceEquals(parent, null))
            {
                t.detach();
                go._scene = null;
                t._parent = parent;
                parent._children.Add(t);
            }
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc._gameObject = go;
                go._components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform._children)
                cloneTree(child.gameObject, t, map);
            return go;
        }

        static bool isStandIn(Type t) { return t.Assembly == typeof(Cloner).Assembly; }

        static FieldInfo[] fieldsOf(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] f)) return f;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo fi in t.GetFields(Flags))
                {
                    if (fi.IsStatic || fi.IsInitOnly || fi.IsLiteral) continue;
                    if (fi.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                    bool serialized = fi.IsPublic || fi.IsDefined(typeof(SerializeField), false) || isStandIn(t);
                    if (serialized) list.Add(fi);
                }
            f = list.ToArray();
            _fields[type] = f;
            return f;
        }

        static void copyFields(object src, object dst, Dictionary<object, object> map, bool standIn)
        {
            foreach (FieldInfo fi in fieldsOf(src.GetType()))
            {
                object v = copyValue(fi.GetValue(src), fi.FieldType, map, standIn || isStandIn(fi.DeclaringType));
                if (!ReferenceEquals(v, Skip)) fi.SetValue(dst, v);
            }
        }

        static readonly object Skip = new object();

        static object copyValue(object value, Type declared, Dictionary<object, object> map, bool standIn)
        {
            if (value == null) return null;
            if (value is Object uo)
            {
                if (map.TryGetValue(uo, out object mapped)) return mapped;
                return uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is UnityEventBase ev)
            {
                if (map.TryGetValue(ev, out object m)) return m;
                // The copy is a new, empty event, so the persistent listeners are lost, whereas
                // Unity's Instantiate copies the serialized persistent calls.
                var copy = (UnityEventBase)Activator.CreateInstance(t, true);
                map[ev] = copy;
                return copy;
            }
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array arr)
            {
                Array a = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[value] = a;
                for (int i = 0; i < arr.Length; i++) { object v = copyValue(arr.GetValue(i), t.GetElementType(), map, standIn); a.SetValue(ReferenceEquals(v, Skip) ? null : v, i); }
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                map[value] = l;
                // An element that copyValue skips becomes a null entry in the new list or array.
                // In Unity, a collection whose element type it cannot serialize is not copied at
                // all.
                foreach (object o in (IList)value) { object v = copyValue(o, t.GetGenericArguments()[0], map, standIn); l.Add(ReferenceEquals(v, Skip) ? null : v); }
                return l;
            }
            if (t.IsValueType)
            {
                // A struct without [Serializable] keeps the source's value here, whereas Unity
                // does not serialize it and leaves what the new component's constructor set.
                if (!t.IsDefined(typeof(SerializableAttribute), false) || isStandIn(t)) return value;
                object boxed = value;
                object copy = Activator.CreateInstance(t);
                copyFields(boxed, copy, map, false);
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System"))
            {
                // Unity builds serialized objects without running a constructor when there is none to run.
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[value] = copy;
                copyFields(value, copy, map, isStandIn(t));
                return copy;
            }
            // Not serialized by Unity: the copy keeps what its constructor set (the stand-in's own fields are shared).
            return standIn ? value : Skip;
        }
    }
}
