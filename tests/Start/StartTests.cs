using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Example;
using Game;
using StandInServer;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The start: the main scene built as example/ builds it, over the shipped streaming assets, a
    /// fresh persistent folder and the stand-in server.
    /// </summary>
    public class StartTests : IAsyncLifetime
    {
        readonly GameServer _server = new GameServer(new ServerOptions());
        readonly string _persistent = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        readonly List<string> _errors = new List<string>();

        public Task InitializeAsync()
        {
            Application.persistentDataPath = _persistent;
            Directory.CreateDirectory(_persistent);
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            Application.logMessageReceived += onLog;
            return _server.StartAsync();
        }

        public Task DisposeAsync()
        {
            Application.logMessageReceived -= onLog;
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
                UnityEngine.Object.DestroyImmediate(root);
            _server.Dispose();
            try { Directory.Delete(_persistent, true); } catch (IOException) { }
            return Task.CompletedTask;
        }

        void onLog(string message, string stackTrace, LogType type)
        {
            // Steam is never running here: the game reports it and offers a restart through Steam.
            if ((type == LogType.Error || type == LogType.Exception || type == LogType.Assert) && !message.StartsWith("[Steamworks.NET] SteamAPI_Init() failed"))
                _errors.Add(message);
        }

        [Fact]
        public void StartShowsMainMenuWithPoolsDecksAndLanguagesLoaded()
        {
            var main = MainScene.build(_server.BaseUri);
            var ui = main.ui.getObject<UI.Main>();
            Assert.True(HostLoop.runUntil(() => ui.MainMenu.isDisplaying, 60));
            Assert.False(ui.Loading.isDisplaying);

            // the standard pool, whole: masters with their skills
            var master = main.card.getLocalCardDefine(1, 139);
            Assert.True(CardDefineHelper.isMaster(master));
            Assert.True(CardDefineHelper.isSkill(main.card.getLocalCardDefine(CardDefineHelper.getSkillRef(master))));
            // the preset decks, valid
            var decks = main.deck.getOrLoadDeckList();
            Assert.Equal(2, decks.Count);
            Assert.All(decks, d => Assert.True(main.deck.isValidDeck(d)));
            // both languages, English (the stand-in's system language) from its catalogue
            Assert.Equal(new[] { LangManager.CN, LangManager.EN }, main.lang.Cultures.Select(c => c.Name));
            Assert.Equal(LangManager.EN, main.lang.getLanguage());
            Assert.Equal("Continue", main.lang._("继续游戏"));
            Assert.Equal("Classic", main.card.getCardPoolName(main.card.getLocalCardPoolReference(1)));
            Assert.Empty(_errors);
        }
    }
}
