// Stand-in for UnityEngine.Object: names, Unity's "a destroyed object equals null", Destroy at frame end, Instantiate as a copy of an object tree, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextInstanceId = 1;
        [NonSerialized] internal int _instanceId = _nextInstanceId++;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal bool _destroyPending;
        [NonSerialized] string _name = string.Empty;
        [NonSerialized] public HideFlags hideFlags;

        public string name
        {
            get { return getName(); }
            set { setName(value); }
        }
        internal virtual string getName() { return _name; }
        internal virtual void setName(string value) { _name = value ?? string.Empty; }

        public int GetInstanceID() { return _instanceId; }

        internal static bool isAlive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        /// <summary>
        /// Two distinct destroyed objects compare equal in this stub, because both count as not
        /// alive. Unity returns true only when one side is a real null reference and the other is
        /// not alive, or both are real nulls. Otherwise it compares instance IDs, so two different
        /// destroyed objects stay unequal there.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = isAlive(a), bAlive = isAlive(b);
            if (!aAlive && !bAlive) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return isAlive(o); }
        public override bool Equals(object other)
        {
            if (other == null) return !isAlive(this);
            Object o = other as Object;
            if (ReferenceEquals(o, null)) return false;
            return this == o;
        }
        public override int GetHashCode() { return _instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroy
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!isAlive(obj)) return;
            if (t > 0f) HostLoop.scheduleDestroy(obj, Time.time + t);
            else HostLoop.scheduleDestroy(obj, -1f);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored in this stub, so any live object is destroyed
        /// at once; Unity refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!isAlive(obj)) return;
            Lifecycle.destroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component c) go = c.gameObject;
            if (!isAlive(go)) return;
            go.transform.root.gameObject.moveToScene(SceneManagement.SceneManager.dontDestroyOnLoadScene);
        }

        // Instantiate
        public static Object Instantiate(Object original) { return Cloner.instantiate(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.instantiate(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.instantiate(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.instantiate(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.instantiate(original, parent, false, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.instantiate(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.instantiate(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.instantiate(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.instantiate(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.instantiate(original, parent, false, position, rotation); }

        // Find (active objects only, as Unity, unless asked)
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
        public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
        public static Object FindObjectOfType(Type type, bool includeInactive) { return findAll(type, includeInactive).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return findAll(typeof(T), false).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return findAll(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) { return findAll(type, false).ToArray(); }
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) { return findAll(type, includeInactive).ToArray(); }

        internal static IEnumerable<Object> findAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in SceneManagement.SceneManager.allGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.componentsSnapshot())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
