using System;
using BJSYGameCore;
using TouhouHeartstone;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Game
{
    public static class ResourceManagerHelper
    {
        /// <summary>
        /// Wrapper函数，可以从Resources或者音效管理器加载音频
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static System.Threading.Tasks.Task<AudioClip> loadAudio(this THHResourceManager manager,
            string path, string curDir = null, PlatformCompability platform = null)
        {
            // Returns a Task holding null, so an await on it yields a null clip.
            if (string.IsNullOrEmpty(path))
                return System.Threading.Tasks.Task.FromResult<AudioClip>(null);

            //如果是Resource路径
            if (path.isResourcesPath(out string rPath))
            {
                return System.Threading.Tasks.Task.FromResult(Resources.Load<AudioClip>(rPath));
            }
            else if (path.StartsWith("se:"))
            {
                // "se:" prefix marks a sound effect name; the prefix is removed and the rest is
                // looked up in SEManager.
                var se = manager.getManager<SEManager>().GetSE(path.Replace("se:", ""));
                return System.Threading.Tasks.Task.FromResult(se);
            }
            // Paths of any other form also give a Task holding null.
            return System.Threading.Tasks.Task.FromResult<AudioClip>(null);
        }
    }
}
