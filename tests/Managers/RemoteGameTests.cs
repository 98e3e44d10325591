using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Game;
using TouhouCardEngine;
using TouhouHeartstone;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Managers
{
    /// <summary>
    /// A remote game between two machines (a scene each) in a LAN room: each runs the same game,
    /// the answers of each passing through the room.
    /// </summary>
    public class RemoteGameTests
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
        /// A machine's managers and its networking logic joined to its game manager as the
        /// networking manager joins them (one networking manager per process finds one game
        /// manager, so the test does its part for both machines).
        /// </summary>
        class Machine : IDisposable
        {
            public readonly ManagersScene scene;
            public readonly NetworkingLogic logic;
            /// <summary>
            /// This machine's own (the main manager finds the first scene's in a process).
            /// </summary>
            public GameManager games => scene.root.GetComponent<GameManager>();

            public Machine(string name)
            {
                SceneManager.SetActiveScene(SceneManager.CreateScene(name));
                scene = new ManagersScene();
                logic = new NetworkingLogic("http://localhost", "1.0.0", scene.main.cache);
                logic.SwitchMode(true);
                games.nwLogic = logic;
                logic.onGameStart += () => games.startRemoteGame(logic.CurrentRoom);
            }

            public void Dispose()
            {
                logic.ClearRoom();
                ((ClientLogic)logic.roomClient).curNetwork.Dispose();
                scene.Dispose();
            }
        }

        static void wait(Task task, params Machine[] machines)
        {
            Assert.True(HostLoop.runUntil(() => { pump(machines); return task.IsCompleted; }, 10));
            task.GetAwaiter().GetResult();
        }

        static void pump(Machine[] machines)
        {
            foreach (var machine in machines)
                machine.logic.update();
        }

        [Fact]
        public void BothMachinesPlayTheSameGameToTheSameEnd()
        {
            Scene first = SceneManager.GetActiveScene();
            using (var host = new Machine("Host"))
            using (var guest = new Machine("Guest"))
            {
                SceneManager.SetActiveScene(first);
                var both = new[] { host, guest };
                var pool = host.scene.createPool();
                wait(host.logic.CreateRoom("房间"), both);
                wait(host.logic.roomClient.SetRoomPropBatch(new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>(RoomDataPropName.Option.CardPools.ToString(), new[] { pool }),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.RandomSeed.ToString(), 5),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.TimeoutForInitReplace.ToString(), 0),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.TimeoutForTurn.ToString(), 0),
                }), both);
                wait(guest.logic.JoinRoom("127.0.0.1", host.logic.Port), both);
                var deck = ManagersScene.deck(pool).toDefRefArray(true);
                wait(host.logic.roomClient.SetPlayerProp(RoomPlayerDataDeckHelper.PROP_DECK, deck), both);
                wait(guest.logic.roomClient.SetPlayerProp(RoomPlayerDataDeckHelper.PROP_DECK, deck), both);
                Assert.True(HostLoop.runUntil(() => { pump(both); return guest.logic.CurrentRoom.playerDataList.Count(p => p.getDeck() != null) == 2; }, 10));

                int finished = 0;
                host.games.onGameFinished += w => finished++;
                guest.games.onGameFinished += w => finished++;
                wait(host.logic.StartGame(), both);
                Assert.True(HostLoop.runUntil(() => { pump(both); return host.games.game != null && guest.games.game != null; }, 10));
                // The host's seat is played by the program's AI, the guest's only ends its turns.
                var hostSeat = new AIPlayer(host.games.game, host.games.localPlayer);
                Assert.True(HostLoop.runUntil(() =>
                {
                    pump(both);
                    hostSeat.update();
                    answerLocalSeat(guest.games);
                    return finished == 2;
                }, 30));

                CardEngine a = host.games.game, b = guest.games.game;
                Assert.Equal(new[] { host.games.localPlayer.id }, a.getWinners().Select(p => p.id));
                Assert.Equal(new[] { host.games.localPlayer.id }, b.getWinners().Select(p => p.id));
                foreach (var player in a.players)
                    Assert.Equal(player.getMaster().getCurrentLife(a), b.players.Single(p => p.id == player.id).getMaster().getCurrentLife(b));
            }
        }
    }
}
