// Stand-in for UnityEngine.SceneManagement: scenes holding root objects; LoadScene makes a new empty scene (named as asked) at the next frame and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int _nextHandle = 1;
        internal readonly int handle = _nextHandle++;
        internal string name;
        internal string path;
        /// <summary>
        /// Never changed from -1 in this stub, unlike Unity, where a scene in the build settings
        /// reports its index.
        /// </summary>
        internal int buildIndex = -1;
        internal bool isLoaded = true;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal SceneData(string name) { this.name = name; path = name; }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public int handle { get { return data == null ? 0 : data.handle; } }
        public string name { get { return data?.name; } set { if (data != null) data.name = value; } }
        public string path { get { return data?.path; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public int rootCount { get { return data == null ? 0 : data.roots.Count; } }
        public bool IsValid() { return data != null; }
        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.Where(g => g).ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) { return ReferenceEquals(a.data, b.data); }
        public static bool operator !=(Scene a, Scene b) { return !ReferenceEquals(a.data, b.data); }
        public override bool Equals(object other) { return other is Scene s && this == s; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> _scenes = new List<SceneData>();
        static SceneData _active;
        static SceneData _ddol;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneData activeSceneData
        {
            get
            {
                if (_active == null) { _active = new SceneData("Main"); _scenes.Add(_active); }
                return _active;
            }
        }
        internal static SceneData dontDestroyOnLoadScene
        {
            get { if (_ddol == null) _ddol = new SceneData("DontDestroyOnLoad"); return _ddol; }
        }

        /// <summary>Every live object of the loaded scenes (and DontDestroyOnLoad), parents before children.</summary>
        internal static List<GameObject> allGameObjects()
        {
            var result = new List<GameObject>();
            var scenes = _scenes.ToList();
            if (_ddol != null) scenes.Add(_ddol);
            foreach (SceneData s in scenes)
                foreach (GameObject root in s.roots.ToList())
                    collect(root, result);
            return result;
        }
        static void collect(GameObject go, List<GameObject> result)
        {
            if (!Object.isAlive(go)) return;
            result.Add(go);
            foreach (Transform child in go.transform._children.ToList()) collect(child.gameObject, result);
        }

        public static int sceneCount { get { activeSceneData.GetHashCode(); return _scenes.Count; } }
        /// <summary>
        /// Counts the loaded scenes in this stub, unlike Unity, which counts the scenes listed in
        /// the build settings.
        /// </summary>
        public static int sceneCountInBuildSettings { get { return _scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(activeSceneData); }
        public static Scene GetSceneAt(int index) { activeSceneData.GetHashCode(); return new Scene(_scenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(_scenes.FirstOrDefault(s => s.name == name)); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !_scenes.Contains(scene.data)) return false;
            Scene old = GetActiveScene();
            _active = scene.data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene CreateScene(string sceneName)
        {
            var s = new SceneData(sceneName);
            activeSceneData.GetHashCode();
            _scenes.Add(s);
            return new Scene(s);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go && scene.data != null) go.transform.root.gameObject.moveToScene(scene.data);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { schedule(sceneName, mode); }
        /// <summary>
        /// Loads an empty scene named "Scene" plus the index (for example "Scene2" for index 2),
        /// unlike Unity, which loads the scene stored at that build index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { schedule("Scene" + sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return schedule(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return schedule("Scene" + sceneBuildIndex, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        /// <summary>
        /// Unloads any loaded scene, even the only one, unlike Unity, which refuses to unload the
        /// last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            HostLoop.frameStartActions.Add(() => { unload(scene.data); op.complete(); });
            return op;
        }

        static AsyncOperation schedule(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // Progress is fixed at 0.9 until completion in this stub, unlike Unity, where it rises
            // while loading.
            op._progress = 0.9f;
            Action load = null;
            load = () =>
            {
                if (!op.allowSceneActivation) { HostLoop.frameStartActions.Add(load); return; }
                loadNow(sceneName, mode);
                op.complete();
            };
            HostLoop.frameStartActions.Add(load);
            return op;
        }
        static void loadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in _scenes.ToList()) unload(s);
            // The loaded scene is always empty, whatever its name, unlike Unity, which creates the
            // saved contents of a scene in the build and logs an error for an unknown name.
            var data = new SceneData(sceneName);
            _scenes.Add(data);
            Scene old = _active == null ? default(Scene) : new Scene(_active);
            if (mode == LoadSceneMode.Single || _active == null)
            {
                _active = data;
                activeSceneChanged?.Invoke(old, new Scene(data));
            }
            sceneLoaded?.Invoke(new Scene(data), mode);
        }
        static void unload(SceneData s)
        {
            if (s == null || !_scenes.Contains(s)) return;
            foreach (GameObject root in s.roots.ToList()) Lifecycle.destroyNow(root);
            _scenes.Remove(s);
            s.isLoaded = false;
            if (_active == s) _active = null;
            sceneUnloaded?.Invoke(new Scene(s));
        }
    }
}
