using System.Linq;
using System.Threading.Tasks;
using Controllers;
using Game;
using Game.PVE;
using TouhouCardEngine;
using TouhouHeartstone;
using UnityEngine;
using Xunit;

namespace Tests.Managers
{
    /// <summary>
    /// A PVE battle started from a new PVE run, as the PVE room prepares it.
    /// </summary>
    public class PVETests
    {
        [Fact]
        public void BattleOfANewRunIsAPVEGameWonAgainstTheStageBoss()
        {
            using (var scene = new ManagersScene())
            {
                // The standard pool holds the starting character's cards; the PVE pool holds no
                // boss for stage 1, so the stage's boss is the placeholder with an empty deck.
                int[] starting = { -2147418104, -2147418101, -2147418109, -2147418090, -2147418111, -2147418110, -2147418107, -2147418108, -2147418096, -2147418091 };
                var standard = scene.createPool(1, ManagersScene.cards(1, 139, starting).Append(new CardDefine(142, "Master") { cardPoolId = 1 }).ToArray());
                var pvePool = scene.createPool(2);
                PVEManager pve = scene.main.pve;
                GameManager games = scene.main.game;

                PVECharacter character = ManagersScene.wait(pve.getStartingCharacterList()).Single();
                SaveData save = ManagersScene.wait(pve.generateNewSaveData(character));
                pve.createGeneratedCardPool("default", out CardPoolInfo info, out CardPool pool);
                Assert.True(ManagersScene.wait(pve.saveGeneratedCardPool("default", info, pool)));
                StageData stage = ManagersScene.wait(pve.generateStageData(save.currentStage, save.stageSeed));

                var room = new RoomData();
                room.playerDataList.Add(new RoomPlayerData(1, "本地玩家", RoomPlayerType.Player));
                room.playerDataList.Add(new RoomPlayerData(-1, "AI", RoomPlayerType.AI));
                room.playerDataList[0].setDeck(save.deck);
                room.playerDataList[1].setDeck(stage.boss.deck);
                var generated = ManagersScene.wait(pve.getGeneratedCardPool("default"));
                room.setOption(new HearthstoneOption
                {
                    randomSeed = stage.fightSeed,
                    sortedPlayers = new[] { 1, -1 },
                    cardPools = new[] { standard, pvePool, generated.info.ToCardPoolInfoPack() },
                });

                Player[] winners = null;
                games.onGameFinished += w => winners = w;
                var start = games.startPVEGame(room);
                Assert.True(HostLoop.runUntil(() => start.IsCompleted, 10));
                Assert.True(games.isPVE);
                Assert.Equal(10, games.localPlayer.getStartDeck().Length);
                // The local seat keeps its hand and ends its turns; the boss has no cards left to
                // draw and tires.
                Assert.True(HostLoop.runUntil(() => RemoteGameTests.answerLocalSeat(games) || winners != null, 30));
                Assert.Equal(new[] { games.localPlayer }, winners);
            }
        }
    }
}
