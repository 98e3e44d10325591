using System;
using System.IO;
using Game;
using UnityEngine;

namespace Tests.Managers
{
    /// <summary>
    /// The main scene's managers as the scene holds them, on one object, with persistent data in a
    /// fresh folder. MainManager's Awake inits the database, cache, decks and languages.
    /// </summary>
    sealed class ManagersScene : IDisposable
    {
        public readonly GameObject root = new GameObject("Main");
        public readonly MainManager main;
        readonly string _persistent = Path.Combine(Path.GetTempPath(), "managers-test-" + Guid.NewGuid().ToString("N"));
        readonly string _oldPersistent = Application.persistentDataPath;

        public ManagersScene()
        {
            Application.persistentDataPath = _persistent;
            Directory.CreateDirectory(_persistent);
            root.SetActive(false);
            root.AddComponent<DatabaseManager>();
            root.AddComponent<CacheManager>();
            root.AddComponent<LangManager>();
            root.AddComponent<CardManager>();
            root.AddComponent<DeckManager>();
            root.AddComponent<ReplayManager>();
            root.AddComponent<GameManager>();
            main = root.AddComponent<MainManager>();
            root.SetActive(true);
        }

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(root);
            Application.persistentDataPath = _oldPersistent;
            try { Directory.Delete(_persistent, true); } catch (IOException) { }
        }
    }
}
