using System.Linq;
using Game;
using Game.BattleTable;
using Game.Replays;
using UI;
using TouhouCardEngine;
using TouhouHeartstone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Managers
{
    /// <summary>
    /// A match against the AI started by the game manager and shown on the battle table, its
    /// replay saved and the game left from the table's result dialog, then played back.
    /// </summary>
    public class MatchTests
    {
        /// <summary>
        /// Answers what the game asks the local seat: it keeps its hand and ends each of its turns.
        /// Returns false.
        /// </summary>
        public static bool answerLocalSeat(GameManager games)
        {
            var game = games.game;
            var local = games.localPlayer;
            foreach (var request in game.answers.getAllRequests().OfType<Request>().Where(r => r.playersId.Contains(local.id)))
            {
                if (request is InitReplaceRequest)
                    local.cmdInitReplace(game);
                else if (request is FreeActRequest act && act.currentPlayerId == local.id)
                    local.cmdTurnEnd(game);
            }
            return false;
        }

        /// <summary>
        /// Runs frames until the game manager's game finishes, the test answering the local seat
        /// when answerLocal. Returns the winners.
        /// </summary>
        static Player[] runToEnd(GameManager games, bool answerLocal)
        {
            Player[] winners = null;
            void finished(Player[] w) => winners = w;
            games.onGameFinished += finished;
            Assert.True(HostLoop.runUntil(() => (answerLocal && answerLocalSeat(games)) || winners != null, 30));
            games.onGameFinished -= finished;
            return winners;
        }

        [Fact]
        public void MatchAgainstAIEndsAndItsReplayPlaysBackToTheSameWinner()
        {
            using (var scene = new ManagersScene())
            {
                GameManager games = scene.main.game;
                var pool = scene.createPool();
                var room = new RoomData();
                room.playerDataList.Add(new RoomPlayerData(1, "玩家", RoomPlayerType.Player));
                room.playerDataList.Add(new RoomPlayerData(-1, "AI", RoomPlayerType.AI));
                foreach (var player in room.playerDataList)
                    player.setDeck(ManagersScene.deck(pool));
                room.setOption(new HearthstoneOption { randomSeed = 3, sortedPlayers = new[] { 1, -1 }, shuffle = true, timeoutForInitReplace = 0, timeoutForTurn = 0, cardPools = new[] { pool } });

                BattleTableManager table = scene.buildTable();
                var start = games.startLocalGame(room);
                Assert.True(HostLoop.runUntil(() => start.IsCompleted, 10));
                Assert.Equal(1, games.localPlayer.id);
                CardEngine played = games.game;
                Player[] winners = runToEnd(games, true);
                Assert.Equal(new[] { -1 }, winners.Select(p => p.id));

                // The table shows the result; the replay is saved and the game left from its dialog.
                GameResultDialog dialog = table.ui.GameResultDialog;
                Assert.True(HostLoop.runUntil(() => dialog.isActiveAndEnabled, 30));
                dialog.transform.Find("SaveReplayButton").GetComponent<Button>().onClick.Invoke();
                ReplayManager replays = scene.main.replays;
                string path = null;
                ReplayMeta meta = null;
                Assert.True(HostLoop.runUntil(() => (path = replays.getPaths().SingleOrDefault()) != null &&
                    !((meta = ManagersScene.wait(replays.loadMetas(new[] { path })).Single()) is InvalidReplayMeta), 10));
                Assert.Equal(new DefineReference(pool.cardPoolId, 1), meta.playerAMasterDefRef);
                int quits = 0;
                games.onGameQuit += () => quits++;
                dialog.transform.Find("QuitButton").GetComponent<Button>().onClick.Invoke();
                Assert.Equal(1, quits);
                Assert.False(table.gameObject.activeSelf);

                ReplayData replay = ManagersScene.wait(replays.loadReplay(path));
                games.startReplayGame(replay);
                Assert.Equal(new[] { -1 }, runToEnd(games, false).Select(p => p.id));
                foreach (var player in played.players)
                    Assert.Equal(player.getMaster().getCurrentLife(played), games.game.players.First(p => p.id == player.id).getMaster().getCurrentLife(games.game));
                Assert.True(replays.deleteReplay(path));
                Assert.Empty(replays.getPaths());
            }
        }
    }
}
