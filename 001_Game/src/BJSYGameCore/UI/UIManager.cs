using System;
using System.Collections.Generic;
using UnityEngine;

namespace BJSYGameCore.UI
{
    /// <summary>
    /// Gives the UI objects under it (inactive ones included), else in the loaded scenes.
    /// </summary>
    public class UIManager : Manager
    {
        private readonly Dictionary<Type, Component> _objectCache = new Dictionary<Type, Component>();

        public T getObject<T>() where T : Component
        {
            if (_objectCache.TryGetValue(typeof(T), out var cached) && cached != null)
                return (T)cached;
            T obj = GetComponentInChildren<T>(true);
            if (obj == null)
                obj = TransformHelper.findComponentInAllScenes<T>();
            if (obj != null)
                _objectCache[typeof(T)] = obj;
            return obj;
        }
    }
}
