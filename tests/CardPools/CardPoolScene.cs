using System;
using System.IO;
using System.Reflection;
using Game;
using Game.PVE;
using UnityEngine;

namespace Tests.CardPools
{
    /// <summary>
    /// The managers the card-pool jobs find, as the main scene holds them, over a data folder of
    /// their own (persistent data and streaming assets).
    /// </summary>
    public sealed class CardPoolScene : IDisposable
    {
        public readonly string dir;
        public readonly GameObject root;
        public readonly MainManager main;
        public readonly CardManager card;
        private readonly bool _ownsDir;

        /// <summary>
        /// A new data folder, or the one of an earlier scene (which is then left to that scene to
        /// delete).
        /// </summary>
        public CardPoolScene(string dir = null)
        {
            _ownsDir = dir == null;
            this.dir = dir ?? Path.Combine(Path.GetTempPath(), "cardpools-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = Path.Combine(this.dir, "persistent");
            Application.streamingAssetsPath = Path.Combine(this.dir, "StreamingAssets");
            Directory.CreateDirectory(Application.persistentDataPath);
            root = new GameObject("Game");
            root.SetActive(false);
            main = root.AddComponent<MainManager>();
            card = root.AddComponent<CardManager>();
            card.game = main;
            root.AddComponent<EventManager>();
            root.AddComponent<LangManager>();
            root.AddComponent<PVEManager>();
            var cache = root.AddComponent<CacheManager>();
            typeof(CacheManager).GetField("main", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cache, main);
            root.AddComponent<DatabaseManager>();
            root.SetActive(true);
            // The main manager's start stops at the deck manager, which this scene leaves out.
            var lang = root.GetComponent<LangManager>();
            if (lang.CurrentCulture == null)
                lang.loadAll();
        }

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(root);
            if (_ownsDir)
                try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
