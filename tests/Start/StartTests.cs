using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Example;
using Game;
using Game.BattleTable;
using StandInServer;
using Tests.Editors;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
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
            Assert.True(_errors.Count == 0, string.Join("\n", _errors));
        }

        static void click(Component view, string button)
        {
            Views.get<Button>(view, button).OnPointerClick(new PointerEventData(null));
        }

        [Fact]
        public void VsBotFromTheMenuIsAMatchOnTheTableAgainstTheAIToItsEnd()
        {
            var main = MainScene.build(_server.BaseUri);
            var ui = main.ui.getObject<UI.Main>();
            Assert.True(HostLoop.runUntil(() => ui.MainMenu.isDisplaying, 60));

            // A local room: the AI added, a preset deck chosen for each player, the game started.
            click(ui.MainMenu, "_vsBotButton");
            var room = ui.RoomPanel;
            Assert.True(HostLoop.runUntil(() => room.isActiveAndEnabled, 10));
            click(room, "_addAIPlayerButton");
            List<RoomPlayerData> players() => main.network.logic.CurrentRoom.playerDataList;
            Assert.True(HostLoop.runUntil(() => players().Count == 2, 10));
            var decks = Views.get<List<RectTransform>>(Views.get<UI.DeckViewPanel>(room, "_deckViewPanel"), "_deckItemList");
            click(room, "_selectDeckButton");
            Assert.True(HostLoop.runUntil(() => decks.Count == 2, 10));
            click(decks[0].GetComponent<UI.DeckListItem>(), "_button");
            click(Views.get<UI.ElementList>(room, "_playerElementList").getElement<UI.RoomPlayerListItem>(1), "_setDeckButton");
            click(decks[1].GetComponent<UI.DeckListItem>(), "_button");
            Assert.True(HostLoop.runUntil(() => players().All(p => p.getDeck() != null), 10));
            Player[] winners = null;
            main.game.onGameFinished += w => winners = w;
            click(room, "_startButton");

            // On the table the local player keeps its hand and ends its turns; the AI wins.
            Assert.True(HostLoop.runUntil(() => main.game.game != null, 10));
            var table = UnityEngine.Object.FindObjectOfType<BattleTableManager>();
            var keep = Views.get<Button>(table.ui.StartDialog, "_acceptButton");
            Assert.True(HostLoop.runUntil(() =>
            {
                if (keep.isActiveAndEnabled)
                    keep.OnPointerClick(new PointerEventData(null));
                if (table.isLocalTurn)
                    ((IPointerClickHandler)table.table.TurnEndButton).OnPointerClick(new PointerEventData(null));
                return winners != null;
            }, 120));
            Assert.Equal(RoomPlayerType.AI, players().Single(p => p.id == winners.Single().id).type);

            // Leaving from the result dialog hides the table and shows the menu.
            var result = table.ui.GameResultDialog;
            Assert.True(HostLoop.runUntil(() => result.isActiveAndEnabled, 30));
            click(result, "_quitButton");
            Assert.False(table.gameObject.activeSelf);
            Assert.True(ui.MainMenu.isDisplaying);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors));
        }
    }
}
