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
using UnityEngine.UI;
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
        readonly string _oldPersistent = Application.persistentDataPath, _oldStreaming = Application.streamingAssetsPath;

        public Task InitializeAsync()
        {
            Application.persistentDataPath = _persistent;
            Directory.CreateDirectory(_persistent);
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            // what earlier tests' scenes left queued on the loop runs first
            HostLoop.runFrame();
            Application.logMessageReceived += onLog;
            return _server.StartAsync();
        }

        public Task DisposeAsync()
        {
            Application.logMessageReceived -= onLog;
            Lan.close();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
                UnityEngine.Object.DestroyImmediate(root);
            _server.Dispose();
            Application.persistentDataPath = _oldPersistent;
            Application.streamingAssetsPath = _oldStreaming;
            try { Directory.Delete(_persistent, true); } catch (IOException) { }
            return Task.CompletedTask;
        }

        void onLog(string message, string stackTrace, LogType type)
        {
            // Steam is never running here: the game reports it and offers a restart through Steam.
            if ((type == LogType.Error || type == LogType.Exception || type == LogType.Assert) && !message.StartsWith("[Steamworks.NET] SteamAPI_Init() failed"))
                _errors.Add(message + stackTrace);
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

            // Steam isn't running: the dialog offers a restart through Steam or to go on, and going
            // on leaves the menu with its Steam sign-in hidden
            var dialog = StartScene.get<UI.UIDialog>(main.ui, "_dialog");
            Assert.True(HostLoop.runUntil(() => dialog.isDisplaying, 10));
            var options = StartScene.get<List<Button>>(dialog, "_optionButtons");
            Assert.Equal(new[] { "Restart the game", "Continue" }, options.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponentInChildren<Text>().text));
            StartScene.click(options[1]);
            Assert.False(dialog.isDisplaying);
            Assert.True(ui.MainMenu.isDisplaying);
            Assert.False(StartScene.get<GameObject>(StartScene.get<UI.LoginPanel>(ui.MainMenu, "_loginPanel"), "_steamButtonsObj").activeSelf);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors));
        }

    }
}
