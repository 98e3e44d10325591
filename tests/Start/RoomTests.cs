using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TouhouCardEngine;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// Rooms from the main menu: a LAN room hosted here and joined by another player by address,
    /// its chat, its card pools reaching the joining player, and an online room on the stand-in
    /// server created with a rule and one joined from the lobby's list.
    /// </summary>
    [Collection("Start")]
    public class RoomTests : IDisposable
    {
        readonly StartScene s;
        /// <summary>The other players of a test, pumped with the scene's frames.</summary>
        readonly List<ClientLogic> _players = new List<ClientLogic>();

        public RoomTests(StartScene scene)
        {
            s = scene;
            s.begin();
        }

        public void Dispose()
        {
            foreach (var p in _players)
                p.curNetwork?.Dispose();
        }

        /// <summary>Another player logged in as a guest on the stand-in server.</summary>
        Game.NetworkingLogic onlinePlayer()
        {
            var p = new Game.NetworkingLogic(s.server.BaseUri, "1.0.0", null);
            _players.Add((ClientLogic)p.roomClient);
            Assert.True(StartScene.wait(p.GuestLogin()));
            return p;
        }

        /// <summary>What a LAN host serves to its room's players: files by type and id.</summary>
        class Served : IResourceProvider
        {
            public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            public Stream OpenReadResource(string type, string id) => files.TryGetValue(type + "/" + id, out var d) ? new MemoryStream(d) : throw new FileNotFoundException(id);
            public Stream OpenWriteResource(string type, string id, long size) => throw new NotSupportedException();
            public bool ResourceInfo(string type, string id, out long size)
            {
                size = files.TryGetValue(type + "/" + id, out var d) ? d.Length : 0;
                return d != null;
            }
        }

        /// <summary>Another player on the LAN, in this process.</summary>
        ClientLogic player(IResourceProvider served = null)
        {
            var p = new ClientLogic("Other.", null, null, null, served);
            p.SwitchMode(true);
            _players.Add(p);
            return p;
        }

        void until(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            StartScene.waitUntil(() =>
            {
                foreach (var p in _players)
                    p.update();
                return condition();
            }, 20, line);
        }

        static Controllers.MainSceneCtrl scene => UnityEngine.Object.FindObjectOfType<Controllers.MainSceneCtrl>();

        static LANPanel lobby() => StartScene.get<LANPanel>(scene.lan, "_ui");

        string[] playerNames(RoomPanel room)
        {
            var list = StartScene.get<ElementList>(room, "_playerElementList");
            return Enumerable.Range(0, list.transform.childCount).Select(i => list.getElement<RoomPlayerListItem>(i))
                .Where(i => i != null && i.gameObject.activeSelf).Select(i => StartScene.get<Text>(i, "_nameText").text).ToArray();
        }

        /// <summary>Leaves the room with its quit button, then the lobby with its return button.</summary>
        void leave()
        {
            StartScene.click(s.ui.RoomPanel, "_quitButton");
            var lan = lobby();
            until(() => lan.isActiveAndEnabled);
            StartScene.click(lan, "_returnButton");
            until(() => s.ui.MainMenu.isDisplaying);
        }

        void wait(System.Threading.Tasks.Task task, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            until(() => task.IsCompleted, line);
            task.GetAwaiter().GetResult();
        }

        RoomListItem listed(string name) => lobby().GetComponentsInChildren<RoomListItem>()
            .FirstOrDefault(i => StartScene.get<Text>(i, "_roomNameText").text == name);

        [Fact]
        public void OnlineRoomCreatedWithARuleAndAnotherJoinedFromTheList()
        {
            // Online play asks for an account first: a guest's, from the login panel.
            var menu = s.ui.MainMenu;
            if (!s.main.network.logic.Logined)
            {
                StartScene.click(menu, "_serverButton");
                StartScene.click(StartScene.get<LoginPanel>(menu, "_loginPanel"), "_guestLoginBtn");
                until(() => s.main.network.logic.Logined);
            }
            StartScene.click(menu, "_serverButton");
            var lan = lobby();
            until(() => lan.isActiveAndEnabled);

            // A homebrew room from the create-room menu's second rule.
            StartScene.click(lan, "_createRoomButton");
            StartScene.click(StartScene.get<Button[]>(lan, "_createRoomDropdownListItems")[1]);
            var room = s.ui.RoomPanel;
            until(() => room.isActiveAndEnabled);
            Assert.True(StartScene.get<GameObject>(room, "_homebrewIcon").activeSelf);
            StartScene.click(room, "_quitButton");
            until(() => lan.isActiveAndEnabled);

            // Another player's room: listed full while a third player is in it, then open for one
            // more and joined with its button.
            var other = onlinePlayer();
            wait(other.CreateRoom("Other's room", "", 0));
            var third = onlinePlayer();
            wait(third.JoinRoom(StartScene.wait(third.ServerClient.GetRoomListAsync()).Single(r => r.RoomName == "Other's room").RoomID));
            RoomListItem item = null;
            void show(string players)
            {
                StartScene.click(lan, "_refreshRoomButton");
                until(() =>
                {
                    item = listed("Other's room");
                    if (item != null)
                        StartScene.click(item, "_itemButton");
                    return StartScene.get<Text>(lan, "_descText").text == players;
                });
            }
            show("2/2");
            Assert.False(StartScene.get<Button>(item, "_joinButton").interactable);
            third.QuitRoom();
            until(() => other.CurrentRoom.playerDataList.Count == 1);
            show("1/2");
            StartScene.click(item, "_joinButton");
            until(() => room.isActiveAndEnabled && playerNames(room).Length == 2);
            Assert.Contains(other.UserInfo.Name, playerNames(room));
            until(() => other.CurrentRoom.playerDataList.Count == 2);

            leave();
            s.noErrors();
        }

        /// <summary>A LAN room created from the menu's LAN button, hosted here, and another player joined to it by address.</summary>
        ClientLogic hostHere()
        {
            StartScene.click(s.ui.MainMenu, "_lanButton");
            StartScene.click(lobby(), "_createRoomButton");
            until(() => s.ui.RoomPanel.isActiveAndEnabled);
            var other = player();
            wait(other.joinRoom("127.0.0.1", s.main.network.logic.Port, null));
            return other;
        }

        [Fact]
        public void LanRoomHostedHereShowsThePlayerJoinedByAddress()
        {
            var other = hostHere();
            until(() => playerNames(s.ui.RoomPanel).Length == 2);
            Assert.Contains(other.localPlayer.name, playerNames(s.ui.RoomPanel));
            Assert.Equal(2, other.room.maxPlayerCount);
            leave();
            s.noErrors();
        }

        [Fact]
        public void RoomChatSendsWithTheButtonAndWithEnterAndShowsTheOthersMessages()
        {
            var other = hostHere();
            var chat = StartScene.get<ChatRoom>(scene.chatCtrl, "_ui");
            var field = StartScene.get<InputField>(chat, "_chatInputField");
            var received = new List<string>();
            other.OnRecvChat += m => received.Add(m.message);
            StartScene.type(field, "hello");
            StartScene.click(chat, "_sendButton");
            until(() => received.Count == 1);
            // Enter: the field's watcher sees a new line typed after the text.
            field.text = "again";
            HostLoop.runFrames(1);
            field.text += "\n";
            until(() => received.Count == 2);
            Assert.Equal(new[] { "hello", "again" }, received);
            Assert.Equal("", field.text);
            other.sendChat("hi there");
            var text = StartScene.get<Text>(chat, "_displayText");
            until(() => text.text.Contains("hi there"));
            Assert.Contains("again", text.text);
            leave();
            s.noErrors();
        }

        [Fact]
        public void CardPoolsOfTheHostsRoomReachThePlayerJoiningFromHere()
        {
            // Another player hosts a room using a pool of its own, whose file it serves.
            long id = s.main.NewSnowflakeId();
            var served = new Served();
            served.files[$"card/{id}_7"] = s.main.card.serializeCardPool(new Controllers.CardPoolInfo { cardPoolId = id, cardPoolNameKey = "Host's pool", versionNumber = 5, editTime = 7 }, new Game.CardPool());
            var host = player(served);
            host.createOnlineRoom("Hosted", "", 0).Wait();
            host.SetRoomProp(Game.RoomDataPropName.Option.CardPools.ToString(), new[] { new CardPoolInfoPack(id, "Host's pool", 7, null) }).Wait();

            // Joined by address from the LAN panel; the room's pools, as its view lists them, hold the host's pool.
            StartScene.click(s.ui.MainMenu, "_lanButton");
            var lan = lobby();
            StartScene.type(lan, "_IPInputField", "127.0.0.1:" + host.port);
            StartScene.click(lan, "_connectButton");
            var room = s.ui.RoomPanel;
            until(() => room.isActiveAndEnabled && playerNames(room).Length == 2);
            var pools = StartScene.get<List<RectTransform>>(StartScene.get<DeckViewPanel>(room, "_cardPoolsViewPanel"), "_deckItemList");
            until(() =>
            {
                StartScene.click(room, "_viewCardPoolsButton");
                return pools.Any(p => p.gameObject.activeSelf && StartScene.get<Text>(p.GetComponent<DeckListItem>(), "_nameText").text == "Host's pool");
            });
            StartScene.click(room, "_closeCardPoolsPanelButton");
            leave();
            s.noErrors();
        }
    }
}
