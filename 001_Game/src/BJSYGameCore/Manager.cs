using System;
using System.Collections.Generic;
using UnityEngine;

namespace BJSYGameCore
{
    /// <summary>
    /// Base of the game's managers. Each manager type has one instance in the loaded scenes;
    /// getManager finds it there and keeps it until it is destroyed.
    /// </summary>
    public class Manager : MonoBehaviour
    {
        private readonly Dictionary<Type, Component> _managerCache = new Dictionary<Type, Component>();

        /// <summary>
        /// The manager of type T in the loaded scenes, or null when there is none. A found manager
        /// is cached; a destroyed one is looked up again.
        /// </summary>
        public T getManager<T>() where T : Component
        {
            if (_managerCache.TryGetValue(typeof(T), out var cached) && cached != null)
                return (T)cached;
            T manager = TransformHelper.findComponentInAllScenes<T>();
            if (manager != null)
                _managerCache[typeof(T)] = manager;
            else
                _managerCache.Remove(typeof(T));
            return manager;
        }

        protected void Awake()
        {
            onAwake();
        }

        protected virtual void onAwake()
        {
        }
    }
}
