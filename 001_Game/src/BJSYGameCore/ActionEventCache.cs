using System;
using System.Collections.Generic;

namespace BJSYGameCore
{
    /// <summary>
    /// Holds callbacks raised on any thread until poll runs them, in order, on the polling thread.
    /// </summary>
    public class ActionEventCache
    {
        private readonly List<Action> _actions = new List<Action>();

        public void cache<T>(Action<T> action, T arg)
        {
            lock (_actions)
            {
                _actions.Add(() => action(arg));
            }
        }

        public void poll()
        {
            Action[] actions;
            lock (_actions)
            {
                actions = _actions.ToArray();
                _actions.Clear();
            }
            foreach (var action in actions)
                action();
        }
    }
}
