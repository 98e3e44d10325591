using System;
using System.IO;
using Controllers;
using Game;
using UnityEngine;

namespace Tests.Editors
{
    /// <summary>
    /// The main scene's managers and the controllers a test asks for, with their views built as the
    /// scene holds them, over a data folder of its own.
    /// </summary>
    sealed class EditorScene : IDisposable
    {
        public readonly string dir = Path.Combine(Path.GetTempPath(), "editors-" + Guid.NewGuid().ToString("N"));
        public readonly GameObject root = new GameObject("Game");
        public readonly GameObject sceneRoot = new GameObject("MainScene");
        public readonly MainManager main;
        public readonly MainSceneCtrl scene;

        public EditorScene()
        {
            Application.persistentDataPath = Path.Combine(dir, "persistent");
            Application.streamingAssetsPath = Path.Combine(dir, "StreamingAssets");
            Directory.CreateDirectory(Application.persistentDataPath);
            root.SetActive(false);
            sceneRoot.SetActive(false);
            root.AddComponent<DatabaseManager>();
            root.AddComponent<CacheManager>();
            root.AddComponent<LangManager>();
            root.AddComponent<EventManager>();
            root.AddComponent<AnimationManager>();
            root.AddComponent<ConfigManager>();
            root.AddComponent<DeckManager>();
            root.AddComponent<BJSYGameCore.THHResourceManager>();
            var card = root.AddComponent<CardManager>();
            main = root.AddComponent<MainManager>();
            card.game = main;
            var editor = root.AddComponent<EditorManager>();
            editor.game = main;
            Views.set(main, "_editor", editor);
            Views.set(root.GetComponent<CacheManager>(), "main", main);
            scene = sceneRoot.AddComponent<MainSceneCtrl>();
            Views.set(scene, "_game", main);
        }

        /// <summary>
        /// A controller of the scene with its views, held by the scene in field (if given);
        /// activate() wakes them.
        /// </summary>
        public T add<T>(string field = null) where T : Component
        {
            var ctrl = Views.build<T>(sceneRoot.transform);
            if (field != null)
                Views.set(scene, field, ctrl);
            return ctrl;
        }

        public void activate()
        {
            root.SetActive(true);
            sceneRoot.SetActive(true);
        }

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(sceneRoot);
            UnityEngine.Object.DestroyImmediate(root);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
