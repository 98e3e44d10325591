using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BJSYGameCore
{
    public static class TransformHelper
    {
        /// <summary>
        /// Follows a path of child names separated by '/'. "." is the transform itself and ".."
        /// its parent, so "./" gives the transform and "./Icon" its child "Icon". Returns null when
        /// a step is missing.
        /// </summary>
        public static Transform findByPath(Transform transform, string path)
        {
            if (transform == null || path == null)
                return null;
            Transform current = transform;
            foreach (string name in path.Split('/'))
            {
                if (name.Length == 0 || name == ".")
                    continue;
                current = name == ".." ? current.parent : current.Find(name);
                if (current == null)
                    return null;
            }
            return current;
        }

        /// <summary>
        /// The first T under the scene's root objects, inactive ones included; null if none.
        /// </summary>
        public static T findComponentInScene<T>(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded)
                return default;
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                T component = root.GetComponentInChildren<T>(true);
                if (component != null)
                    return component;
            }
            return default;
        }

        /// <summary>
        /// The first T in the loaded scenes, in scene order; null if none.
        /// </summary>
        public static T findComponentInAllScenes<T>()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                T component = findComponentInScene<T>(SceneManager.GetSceneAt(i));
                if (component != null)
                    return component;
            }
            return default;
        }

        /// <summary>
        /// The path of names from this transform down to child, e.g. "Body/Arm/Hand"; "" for the
        /// transform itself and null when child is not under it.
        /// </summary>
        public static string getChildPath(this Transform transform, Transform child)
        {
            var names = new List<string>();
            for (Transform current = child; current != null; current = current.parent)
            {
                if (current == transform)
                {
                    names.Reverse();
                    return string.Join("/", names);
                }
                names.Add(current.name);
            }
            return null;
        }
    }
}
