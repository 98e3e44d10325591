// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T0..T3> with runtime listeners (AddListener, RemoveListener, RemoveAllListeners, Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> _listeners = new List<Delegate>();

        internal void add(Delegate d) { if (d != null) _listeners.Add(d); }
        internal void remove(Delegate d)
        {
            int i = _listeners.FindIndex(l => l.Equals(d));
            if (i >= 0) _listeners.RemoveAt(i);
        }
        public void RemoveAllListeners() { _listeners.Clear(); }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which counts the listeners set in the Inspector;
        /// there are no persistent listeners here, so the persistent getters below give null.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
        public string GetPersistentMethodName(int index) { return null; }
        public Object GetPersistentTarget(int index) { return null; }
        /// <summary>
        /// Ignored in this stub, unlike Unity, which changes the call state of that persistent
        /// listener.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
        internal void invoke(Action<Delegate> call)
        {
            foreach (Delegate d in _listeners.ToArray())
                HostLoop.runInContext(() => call(d));
        }
        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { add(call); }
        public void RemoveListener(UnityAction call) { remove(call); }
        public void Invoke() { invoke(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { add(call); }
        public void RemoveListener(UnityAction<T0> call) { remove(call); }
        public void Invoke(T0 arg0) { invoke(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { invoke(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { invoke(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { invoke(d => ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3)); }
    }
}
