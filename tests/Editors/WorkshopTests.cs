using System.Linq;
using Controllers;
using Game;
using NitoriNetwork.Common;
using StandInServer;
using UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editors
{
    /// <summary>
    /// The workshop against the stand-in server: one player uploads a local pool, another finds it
    /// on the workshop's home page and downloads it into a local pool of their own.
    /// </summary>
    public class WorkshopTests : System.IDisposable
    {
        readonly ITestOutputHelper _out;
        readonly GameServer _server = new GameServer(new ServerOptions());

        public WorkshopTests(ITestOutputHelper output)
        {
            _out = output;
            _server.StartAsync().GetAwaiter().GetResult();
        }

        public void Dispose() => _server.Dispose();

        (EditorScene scene, WorkshopCtrl workshop, WorkshopPanel panel) open(string mail, string name)
        {
            var s = new EditorScene(_out, _server.BaseUri);
            var workshop = s.add<WorkshopCtrl>("_workshop");
            // the controller drives the main UI's workshop page
            Views.set(workshop, "_ui", s.mainUI.workshop);
            s.activate();
            EditorScene.wait(s.main.network.logic.NewKratosClient());
            EditorScene.wait(s.main.network.register(new AccountInfo("password1", mail, name, "zh_cn")));
            Assert.True(EditorScene.wait(s.main.network.login(mail, "password1")));
            EditorScene.wait(workshop.display());
            return (s, workshop, s.mainUI.workshop);
        }

        [Fact]
        public void PoolUploadedFoundAndDownloadedByAnother()
        {
            long poolId;
            var (a, _, panel) = open("alice@example.com", "Alice");
            using (a)
            {
                a.main.card.createCardPool(out Controllers.CardPoolInfo info, out CardPool pool);
                a.main.card.createCard(a.main.card.getLocalCardPoolReference(info.cardPoolId), out var card, out var skin);
                a.main.card.addCard(info.cardPoolId, card);
                a.main.card.addCardSkin(info.cardPoolId, skin);
                Assert.True(EditorScene.wait(a.main.card.saveCardPool(info)).success);
                poolId = info.cardPoolId;

                Views.raise(panel, "onUploadClick");
                Views.raise(panel, "onUploadPanelCardPoolItemClick", 0);
                EditorScene.waitUntil(() => Views.get<UnityEngine.GameObject>(panel, "_uploadPoolObj").activeSelf);
                Views.raise(panel, "onUploadPanelConfirmButtonClick", "Alice's cards", true);
                EditorScene.waitUntil(() => !Views.get<UnityEngine.GameObject>(panel, "_uploadPoolObj").activeSelf);
            }

            var (b, workshop, bPanel) = open("bob@example.com", "Bob");
            using (b)
            {
                Assert.Null(b.main.card.getLocalCardPoolInfo(poolId));
                var hot = Views.get<WorkshopCardPoolInfo[]>(workshop, "_hotPools");
                Assert.Equal("Alice's cards", hot.Single().Description);
                Assert.Equal("Alice", hot.Single().AuthorName);
                Views.raise(bPanel, "onHotCardPoolItemClick", 0);
                EditorScene.waitUntil(() => Views.get<UnityEngine.GameObject>(bPanel, "_workshopCardPoolDetailsPage").activeSelf);
                Views.raise(bPanel, "onCardPoolDetailsDownloadClick");
                EditorScene.waitUntil(() => b.main.card.getLocalCardPoolInfo(poolId) != null);
                var (_, downloaded) = EditorScene.wait(b.main.card.getOrLoadCardPool(b.main.card.getLocalCardPoolReference(poolId), true));
                Assert.Single(downloaded.cardDefineList);
            }
        }
    }
}
