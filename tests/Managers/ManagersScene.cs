using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using Game;
using Controllers;
using Game.PVE;
using Example;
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
        readonly string _oldPersistent = Application.persistentDataPath, _oldStreaming = Application.streamingAssetsPath;
        readonly SynchronizationContext _oldContext = SynchronizationContext.Current;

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
            root.AddComponent<SEManager>();
            root.AddComponent<BJSYGameCore.THHResourceManager>();
            root.AddComponent<ConfigManager>();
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
        /// A master (life 30) with a skill (id 1000, cost 2, no effect) and servants of cost 1 and
        /// 5/5, for a pool of that id.
        /// </summary>
        public static CardDefine[] cards(long poolId, int masterId, params int[] servantIds)
        {
            var skill = new CardDefine(1000, "Skill") { cardPoolId = poolId };
            skill.setProp("cost", 2);
            var master = new CardDefine(masterId, "Master") { cardPoolId = poolId };
            master.setProp("life", 30);
            master.setSkillRef(skill.getDefineRef());
            return servantIds.Select(id =>
            {
                var servant = new CardDefine(id, "Servant") { cardPoolId = poolId };
                servant.setProp("cost", 1);
                servant.setProp("attack", 5);
                servant.setProp("life", 5);
                return servant;
            }).Prepend(skill).Prepend(master).ToArray();
        }

        /// <summary>
        /// A pool of that id holding the defines, saved by the card manager where it keeps local
        /// pools and loaded; returns it as a room's pool.
        /// </summary>
        public CardPoolInfoPack createPool(long id, params CardDefine[] defines)
        {
            CardManager card = main.card;
            var info = new CardPoolInfo { cardPoolId = id, cardPoolNameKey = "卡池" + id, versionNumber = 5 };
            var pool = new CardPool();
            pool.cardDefineList.AddRange(defines);
            string path = Path.Combine(Application.persistentDataPath, card.cardPoolDirName, $"{id}.{card.cardPoolFilePostfix}");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            wait(card.saveCardPoolFileOnly(info, pool, path));
            wait(card.loadAllCardPoolInfosAsync());
            return wait(card.getOrLoadCardPool(card.getLocalCardPoolReference(id))).cardPoolInfo.ToCardPoolInfoPack();
        }

        /// <summary>
        /// A pool (id 100) of a master (id 1) and 15 servants (ids 2 to 16).
        /// </summary>
        public CardPoolInfoPack createPool()
        {
            return createPool(100, cards(100, 1, Enumerable.Range(2, 15).ToArray()));
        }

        /// <summary>
        /// A deck of the pool's master and two of each of its servants.
        /// </summary>
        public static Deck deck(CardPoolInfoPack pool)
        {
            return new Deck(new DefineReference(pool.cardPoolId, 1), Enumerable.Range(2, 30).Select(i => new DefineReference(pool.cardPoolId, 2 + i % 15)));
        }

        /// <summary>
        /// Runs frames until the task is done (its continuations come back in frames).
        /// </summary>
        public static T wait<T>(Task<T> task, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            return Start.StartScene.wait(task, 10, line);
        }

        public static void wait(Task task, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            Start.StartScene.wait(task, 10, line);
        }

        /// <summary>
        /// The battle table as its scene holds it, beside the managers.
        /// </summary>
        public Game.BattleTable.BattleTableManager buildTable()
        {
            _table = new GameObject("Battle");
            return TableScene.build(_table);
        }

        GameObject _table;

        public void Dispose()
        {
            // What the scene's scripts posted to the loop (the start's logs among them) runs now.
            HostLoop.runFrame();
            Lan.close();
            if (_table != null)
                UnityEngine.Object.DestroyImmediate(_table);
            UnityEngine.Object.DestroyImmediate(root);
            Application.persistentDataPath = _oldPersistent;
            Application.streamingAssetsPath = _oldStreaming;
            SynchronizationContext.SetSynchronizationContext(_oldContext);
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }
}
