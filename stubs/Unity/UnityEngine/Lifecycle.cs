// Stand-in for Unity's native object life cycle: Awake/OnEnable/OnDisable/OnDestroy delivery by reflection, as Unity finds its messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        // While > 0, components added do not get messages yet (Instantiate builds the copy first).
        internal static int suspended;

        internal static MethodInfo findMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (_methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(Flags).FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition);
                if (m != null) break;
            }
            _methods[key] = m;
            return m;
        }

        /// <summary>Calls a message (no arguments) if the script has it; an exception is logged, not thrown, as Unity does.</summary>
        internal static object call(MonoBehaviour mb, string name)
        {
            MethodInfo m = findMethod(mb.GetType(), name, 0);
            if (m == null) return null;
            return invoke(mb, m, null);
        }
        internal static void callScriptable(ScriptableObject so, string name)
        {
            MethodInfo m = findMethod(so.GetType(), name, 0);
            if (m != null) invoke(so, m, null);
        }
        internal static object invoke(object target, MethodInfo m, object[] args)
        {
            object result = null;
            HostLoop.runInContext(() =>
            {
                try { result = m.Invoke(target, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
                catch (Exception e) { Debug.LogException(e, target as Object); }
            });
            return result;
        }
        internal static bool sendMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = findMethod(mb.GetType(), name, 1);
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                invoke(mb, m, new[] { value });
                return true;
            }
            m = findMethod(mb.GetType(), name, 0);
            if (m != null) { invoke(mb, m, null); return true; }
            return false;
        }

        internal static void componentAdded(Component c)
        {
            // A UI component makes its object a UI object (RectTransform), as Unity's UI menu does.
            if (c is EventSystems.UIBehaviour && !(c is EventSystems.EventSystem)) ensureRectTransform(c.gameObject);
            if (suspended > 0) return;
            if (c is Behaviour b) refreshComponent(b);
        }

        /// <summary>Brings one behaviour's Awake/OnEnable/OnDisable in line with its object's state.</summary>
        internal static void refreshComponent(Behaviour b)
        {
            if (suspended > 0) return;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb._destroyed) return;
            GameObject go = mb.gameObject;
            bool active = go.activeInHierarchy;
            if (active && !mb._awoken)
            {
                mb._awoken = true;
                call(mb, "Awake");
                if (mb._destroyed || !go.activeInHierarchy) return;
            }
            bool shouldEnable = mb._awoken && active && mb.enabled && !mb._destroyPending;
            if (shouldEnable && !mb._enableDelivered)
            {
                mb._enableDelivered = true;
                HostLoop.registerStart(mb);
                call(mb, "OnEnable");
            }
            else if (!shouldEnable && mb._enableDelivered)
            {
                mb._enableDelivered = false;
                call(mb, "OnDisable");
            }
            if (!active) HostLoop.stopCoroutines(mb, null);
        }

        /// <summary>After a change of activeSelf or parent: every behaviour under the object.</summary>
        internal static void refreshTree(GameObject go)
        {
            if (suspended > 0) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.componentsSnapshot())
            {
                if (c is Behaviour b) refreshComponent(b);
                if (go.activeInHierarchy != active) return;
            }
            foreach (Transform child in go.transform._children.ToList())
                refreshTree(child.gameObject);
        }

        internal static void parentChanged(Transform t)
        {
            foreach (Component c in t.gameObject.componentsSnapshot())
                if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed && mb.isActiveAndEnabled)
                    call(mb, "OnTransformParentChanged");
        }

        internal static void sendToTree(GameObject go, string message)
        {
            if (suspended > 0 || !go.activeInHierarchy) return;
            foreach (Component c in go.componentsSnapshot())
                if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed && mb.isActiveAndEnabled) call(mb, message);
            foreach (Transform child in go.transform._children.ToList()) sendToTree(child.gameObject, message);
        }

        internal static RectTransform ensureRectTransform(GameObject go)
        {
            if (go._transform is RectTransform r) return r;
            Transform old = go._transform;
            RectTransform rt = new RectTransform();
            rt._gameObject = go;
            rt.copyFrom(old);
            rt._parent = old._parent;
            if (!ReferenceEquals(old._parent, null))
            {
                int i = old._parent._children.IndexOf(old);
                old._parent._children[i] = rt;
            }
            foreach (Transform child in old._children) { child._parent = rt; rt._children.Add(child); }
            old._children.Clear();
            int ci = go._components.IndexOf(old);
            go._components[ci] = rt;
            go._transform = rt;
            old._destroyed = true;
            return rt;
        }

        /// <summary>Destroys now: children first, OnDisable then OnDestroy, as Unity at frame end.</summary>
        internal static void destroyNow(Object obj)
        {
            if (!Object.isAlive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform._children.ToList()) destroyNow(child.gameObject);
                go._destroyPending = true;
                foreach (Component c in go.componentsSnapshot()) destroyComponent(c, true);
                go.transform.detach();
                go._scene = null;
                go._destroyed = true;
                go.transform._destroyed = true;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                // This stub removes the component even when another component on the object
                // requires it. Unity refuses and logs an error.
                destroyComponent(c, false);
            }
            else obj._destroyed = true;
        }
        static void destroyComponent(Component c, bool withObject)
        {
            if (c is Transform || c._destroyed) return;
            c._destroyPending = true;
            if (c is MonoBehaviour mb)
            {
                if (mb._enableDelivered) { mb._enableDelivered = false; call(mb, "OnDisable"); }
                HostLoop.stopCoroutines(mb, null);
                HostLoop.cancelInvoke(mb, null);
                if (mb._awoken) call(mb, "OnDestroy");
            }
            c._destroyed = true;
            if (!withObject && !ReferenceEquals(c._gameObject, null)) c._gameObject._components.Remove(c);
        }
    }
}
