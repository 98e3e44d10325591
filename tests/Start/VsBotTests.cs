using System.Collections.Generic;
using System.Linq;
using Game;
using Game.BattleTable;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// A match against the AI, from the main menu's VS Bot button to the end of the game on the table,
    /// and its replay saved, played back from the menu's replay list and deleted.
    /// </summary>
    [Collection("Start")]
    public class VsBotTests
    {
        readonly StartScene s;

        public VsBotTests(StartScene scene)
        {
            s = scene;
            s.begin();
        }

        [Fact]
        public void VsBotFromTheMenuIsAMatchOnTheTableAgainstTheAIToItsEnd()
        {
            var main = s.main;
            var ui = s.ui;

            // A local room: the AI added, a preset deck chosen for each player, the game started.
            StartScene.click(ui.MainMenu, "_vsBotButton");
            var room = ui.RoomPanel;
            Assert.True(HostLoop.runUntil(() => room.isActiveAndEnabled, 10));
            StartScene.click(room, "_addAIPlayerButton");
            List<RoomPlayerData> players() => main.network.logic.CurrentRoom.playerDataList;
            Assert.True(HostLoop.runUntil(() => players().Count == 2, 10));
            var decks = StartScene.get<List<RectTransform>>(StartScene.get<UI.DeckViewPanel>(room, "_deckViewPanel"), "_deckItemList");
            StartScene.click(room, "_selectDeckButton");
            Assert.True(HostLoop.runUntil(() => decks.Count >= 2, 10));
            StartScene.click(decks[0].GetComponent<UI.DeckListItem>(), "_button");
            StartScene.click(StartScene.get<UI.ElementList>(room, "_playerElementList").getElement<UI.RoomPlayerListItem>(1), "_setDeckButton");
            StartScene.click(decks[1].GetComponent<UI.DeckListItem>(), "_button");
            Assert.True(HostLoop.runUntil(() => players().All(p => p.getDeck() != null), 10));
            Player[] winners = null;
            main.game.onGameFinished += w => winners = w;
            StartScene.click(room, "_startButton");

            // On the table the local player keeps its hand and ends its turns; the AI wins.
            Assert.True(HostLoop.runUntil(() => main.game.game != null, 10));
            var table = UnityEngine.Object.FindObjectOfType<BattleTableManager>();
            var keep = StartScene.get<Button>(table.ui.StartDialog, "_acceptButton");
            Assert.True(HostLoop.runUntil(() =>
            {
                if (keep.isActiveAndEnabled)
                    keep.OnPointerClick(new PointerEventData(null));
                if (table.isLocalTurn)
                    ((IPointerClickHandler)table.table.TurnEndButton).OnPointerClick(new PointerEventData(null));
                return winners != null;
            }, 120));
            Assert.Equal(RoomPlayerType.AI, players().Single(p => p.id == winners.Single().id).type);
            string master = main.card.getCardName(main.card.getLocalCardDefine(players()[0].getDeck().masterCardRef));

            // The replay is saved from the result dialog; leaving it hides the table and shows the menu.
            var result = table.ui.GameResultDialog;
            Assert.True(HostLoop.runUntil(() => result.isActiveAndEnabled, 30));
            var saved = main.replays.getPaths();
            StartScene.click(result, "_saveReplayButton");
            string path = null;
            // the file shows as its writing starts: done when its meta reads back
            bool written(string file)
            {
                var read = main.replays.loadMetas(new[] { file });
                return read.IsCompleted && !(read.Result[0] is Game.Replays.InvalidReplayMeta);
            }
            StartScene.waitUntil(() => (path = main.replays.getPaths().Except(saved).SingleOrDefault()) != null && written(path));
            StartScene.click(result, "_quitButton");
            Assert.False(table.gameObject.activeSelf);
            Assert.True(ui.MainMenu.isDisplaying);

            // The replay listed from the menu's Replay button plays back on the table to the same end.
            StartScene.click(ui.MainMenu, "_replayButton");
            var replays = UnityEngine.Object.FindObjectOfType<UI.ReplaySelectPanel>(true);
            StartScene.waitUntil(() => replays.isActiveAndEnabled);
            UI.ReplayItem item() => StartScene.get<List<RectTransform>>(replays, "_replayList")[System.Array.IndexOf(main.replays.getPaths(), path)].GetComponent<UI.ReplayItem>();
            StartScene.click(item(), "_itemButton");
            StartScene.waitUntil(() => StartScene.get<TMPro.TextMeshProUGUI>(replays, "_descText").text.Contains(master));
            var played = winners;
            winners = null;
            StartScene.click(replays, "_playButton");
            Assert.True(HostLoop.runUntil(() => winners != null, 120));
            Assert.Equal(played.Single().id, winners.Single().id);
            Assert.True(HostLoop.runUntil(() => result.isActiveAndEnabled, 30));
            Assert.False(StartScene.get<Button>(result, "_saveReplayButton").gameObject.activeSelf);
            StartScene.click(result, "_quitButton");
            Assert.True(ui.MainMenu.isDisplaying);

            // and deleted from the list
            StartScene.click(ui.MainMenu, "_replayButton");
            StartScene.waitUntil(() => replays.isActiveAndEnabled);
            StartScene.click(item(), "_deleteButton");
            s.answer("_yesButton");
            StartScene.waitUntil(() => !main.replays.getPaths().Contains(path));
            StartScene.click(replays, "_backButton");
            Assert.True(ui.MainMenu.isDisplaying);
            s.noErrors();
        }
    }
}
