using System;
using System.Collections.Generic;

namespace BJSYGameCore
{
    /// <summary>
    /// A list of listeners invoked in the order they were added.
    /// </summary>
    public class ActionEvent<T>
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();

        public void add(Action<T> listener)
        {
            _listeners.Add(listener);
        }

        public void remove(Action<T> listener)
        {
            _listeners.Remove(listener);
        }

        public void invoke(T arg)
        {
            foreach (var listener in _listeners.ToArray())
                listener(arg);
        }
    }
}
