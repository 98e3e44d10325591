using System.Linq;
using Controllers;
using TouhouCardEngine;
using UI;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editors
{
    /// <summary>
    /// The LAN panel creates a room hosted here; a player joins it by address and chats with the
    /// room's chat both ways.
    /// </summary>
    public class LanChatTests
    {
        readonly ITestOutputHelper _out;
        public LanChatTests(ITestOutputHelper output)
        {
            _out = output;
        }

        [Fact]
        public void RoomCreatedFromTheLanPanelAndChattedIn()
        {
            // the room starts with the shipped standard pool
            using var s = new EditorScene(_out, "http://127.0.0.1:9", shipped: true);
            var lan = s.add<LANPanelCtrl>("_lanCtrl");
            var room = s.add<RoomCtrl>("_room");
            var chat = s.add<ChatCtrl>("_chatCtrl");
            s.activate();
            EditorScene.wait(s.main.card.loadAllCardPoolInfosAsync());
            chat.gameObject.SetActive(false);
            lan.display(false);
            Views.raise(Views.get<LANPanel>(lan, "_ui"), "onCreateRoomClicked");
            EditorScene.waitUntil(() => chat.gameObject.activeSelf);
            Assert.False(lan.gameObject.activeSelf);
            Assert.True(s.main.network.logic.isLanHost);

            var player = new ClientLogic("Player.", null, null, null, null);
            player.SwitchMode(true);
            try
            {
                var join = player.joinRoom("127.0.0.1", s.main.network.logic.Port, string.Empty);
                EditorScene.waitUntil(() => { player.update(); return join.IsCompleted; });
                join.GetAwaiter().GetResult();
                ChatMsg received = null;
                player.OnRecvChat += m => received = m;
                var send = player.sendChat("hello");
                var text = Views.get<Text>(Views.get<ChatRoom>(chat, "_ui"), "_displayText");
                EditorScene.waitUntil(() => { player.update(); return text.text.Contains("hello"); });
                Views.raise(Views.get<ChatRoom>(chat, "_ui"), "onSendButtonClicked", "hi");
                EditorScene.waitUntil(() => { player.update(); return received != null; });
                Assert.Equal("hi", received.message);
                Assert.Contains("hi", text.text);
            }
            finally
            {
                player.curNetwork.Dispose();
            }
        }
    }
}
