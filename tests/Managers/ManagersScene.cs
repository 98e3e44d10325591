using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using Controllers;
using Game.PVE;
using TouhouCardEngine;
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
        readonly string _dir = Path.Combine(Path.GetTempPath(), "managers-test-" + Guid.NewGuid().ToString("N"));

        public ManagersScene()
        {
            HostLoop.install();
            Application.persistentDataPath = Path.Combine(_dir, "persistent");
            Application.streamingAssetsPath = Path.Combine(_dir, "StreamingAssets");
            Directory.CreateDirectory(Application.persistentDataPath);
            root.SetActive(false);
            root.AddComponent<DatabaseManager>();
            var cache = root.AddComponent<CacheManager>();
            root.AddComponent<LangManager>();
            root.AddComponent<EventManager>();
            root.AddComponent<PVEManager>();
            root.AddComponent<AnimationManager>();
            var card = root.AddComponent<CardManager>();
            root.AddComponent<DeckManager>();
            root.AddComponent<ReplayManager>();
            root.AddComponent<GameManager>();
            main = root.AddComponent<MainManager>();
            // Set in the scene: the card and cache managers' main manager.
            card.game = main;
            typeof(CacheManager).GetField("main", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cache, main);
            root.SetActive(true);
        }

        /// <summary>
        /// A card pool made and saved by the card manager: a master (id 1, life 30) and 15 servants of
        /// cost 1 and 5/5 (ids 2 to 16); returns it as a room's pool.
        /// </summary>
        public CardPoolInfoPack createPool()
        {
            CardManager card = main.card;
            card.createCardPool(out CardPoolInfo info, out CardPool pool);
            var master = new CardDefine(1, "Master") { cardPoolId = info.cardPoolId };
            master.setProp("life", 30);
            card.addCard(info.cardPoolId, master);
            for (int id = 2; id <= 16; id++)
            {
                var servant = new CardDefine(id, "Servant") { cardPoolId = info.cardPoolId };
                servant.setProp("cost", 1);
                servant.setProp("attack", 5);
                servant.setProp("life", 5);
                card.addCard(info.cardPoolId, servant);
            }
            var save = card.saveCardPool(info);
            HostLoop.runUntil(() => save.IsCompleted, 10);
            return save.Result.cardPoolInfo.ToCardPoolInfoPack();
        }

        /// <summary>
        /// A deck of the pool's master and two of each of its servants.
        /// </summary>
        public static Deck deck(CardPoolInfoPack pool)
        {
            return new Deck(new DefineReference(pool.cardPoolId, 1), Enumerable.Range(2, 30).Select(i => new DefineReference(pool.cardPoolId, 2 + i % 15)));
        }

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(root);
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }
}
