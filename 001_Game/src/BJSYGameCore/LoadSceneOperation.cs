using UnityEngine;
using UnityEngine.SceneManagement;

namespace BJSYGameCore
{
    /// <summary>
    /// Starts loading a scene at once; operation reports its progress.
    /// </summary>
    public class LoadSceneOperation
    {
        public AsyncOperation operation { get; }

        public LoadSceneOperation(string path, LoadSceneMode mode)
        {
            operation = SceneManager.LoadSceneAsync(path, mode);
        }
    }
}
