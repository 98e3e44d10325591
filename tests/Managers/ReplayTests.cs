using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Replays;
using TouhouCardEngine;
using TouhouHeartstone;
using Xunit;

namespace Tests.Managers
{
    /// <summary>
    /// Replays saved, listed, loaded and deleted by the replay manager.
    /// </summary>
    public class ReplayTests
    {
        [Fact]
        public void ReplaySavedListedLoadedAndDeleted()
        {
            using (var scene = new ManagersScene())
            {
                ReplayManager replays = scene.main.replays;
                var meta = new ReplayMeta { playerAMasterDefRef = new DefineReference(1, 1000), playerBMasterDefRef = new DefineReference(1, 2000), requiredCardPools = new CardPoolInfoPack[0], name = "回放" };
                var data = new ReplayData
                {
                    option = new HearthstoneOption { randomSeed = 42, sortedPlayers = new[] { 1, 2 } },
                    players = new[] { new ReplayPlayerData { id = 1, name = "A", deck = new[] { new DefineReference(1, 1000) } }, new ReplayPlayerData { id = 2, name = "B", deck = new[] { new DefineReference(1, 2000) } } },
                    playerAId = 1,
                    playerBId = 2,
                    responses = new List<IResponse> { new TurnEndResponse(), new DiscoverResponse { cardId = 7 } },
                };
                replays.saveReplay(meta, data).Wait();

                string path = replays.getPaths().Single();
                ReplayMeta loadedMeta = replays.loadMetas(new[] { path }).Result.Single();
                Assert.Equal("回放", loadedMeta.name);
                Assert.Equal(new DefineReference(1, 2000), loadedMeta.playerBMasterDefRef);

                ReplayData loaded = replays.loadReplay(path).Result;
                Assert.Equal(42, loaded.option.randomSeed);
                Assert.Equal("B", loaded.players[1].name);
                Assert.IsType<TurnEndResponse>(loaded.responses[0]);
                Assert.Equal(7, Assert.IsType<DiscoverResponse>(loaded.responses[1]).cardId);

                Assert.True(replays.deleteReplay(path));
                Assert.Empty(replays.getPaths());
            }
        }
    }
}
