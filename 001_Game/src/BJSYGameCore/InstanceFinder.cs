using UnityEngine;

namespace BJSYGameCore
{
    public static class InstanceFinder
    {
        /// <summary>
        /// The T in the scene of the asking component, else in any loaded scene; null if none.
        /// </summary>
        public static T findInstance<T>(Component caller)
        {
            if (caller != null)
            {
                T instance = TransformHelper.findComponentInScene<T>(caller.gameObject.scene);
                if (instance != null)
                    return instance;
            }
            return TransformHelper.findComponentInAllScenes<T>();
        }
    }
}
