using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Game;
using StandInServer;
using TouhouCardEngine;
using TouhouHeartstone;
using Xunit;

namespace Tests.Rooms
{
    /// <summary>
    /// LAN and online rooms, room card-pool suggestions and resources: peers in this process on 127.0.0.1,
    /// pumped by the test as the game's Update would.
    /// </summary>
    public class RoomTests : IDisposable
    {
        /// <summary>The cache a room host keeps uploaded resources in.</summary>
        class Resources : IResourceProvider
        {
            /// <summary>
            /// Keyed "type/id". The transfer test reads a card pool upload back under "card/77_2".
            /// </summary>
            public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            /// <summary>
            /// A missing key throws FileNotFoundException, which the transfer test's last assert
            /// expects to come back to the client from GetResourceAsync.
            /// </summary>
            public Stream OpenReadResource(string resType, string resID) => files.TryGetValue(resType + "/" + resID, out var d) ? new MemoryStream(d) : throw new FileNotFoundException();
            public Stream OpenWriteResource(string resType, string resID, long size) => new Writer(files, resType + "/" + resID);
            public bool ResourceInfo(string resType, string resID, out long size)
            {
                // d is null when the key is missing, so the return reports presence and size is 0
                // for absent files.
                size = files.TryGetValue(resType + "/" + resID, out var d) ? d.Length : 0;
                return d != null;
            }
            class Writer : MemoryStream
            {
                readonly Dictionary<string, byte[]> _files; readonly string _key;
                public Writer(Dictionary<string, byte[]> files, string key) { _files = files; _key = key; }
                /// <summary>
                /// The bytes reach the map only when the caller disposes the stream, so an upload
                /// isn't visible before that.
                /// </summary>
                protected override void Dispose(bool disposing) { _files[_key] = ToArray(); base.Dispose(disposing); }
            }
        }

        /// <summary>
        /// The update methods of every peer a test made, called in turn while waiting.
        /// </summary>
        readonly List<Action> _pumps = new List<Action>();
        /// <summary>
        /// The networks and the server, closed in Dispose after each test.
        /// </summary>
        readonly List<IDisposable> _disposables = new List<IDisposable>();

        public void Dispose()
        {
            foreach (var d in _disposables)
                d.Dispose();
        }

        /// <summary>
        /// Each peer is switched to LAN mode and registered for pumping and disposal. Giving the
        /// host its own Resources lets a test inspect what was uploaded to it.
        /// </summary>
        ClientLogic lanClient(Resources resources = null)
        {
            var client = new ClientLogic("Player.", null, null, null, resources ?? new Resources());
            client.SwitchMode(true);
            _pumps.Add(client.update);
            _disposables.Add(client.curNetwork);
            return client;
        }

        T run<T>(Task<T> task)
        {
            // Drives the task through the untyped overload, so a failure rethrows there before
            // Result is read.
            run((Task)task);
            return task.Result;
        }

        void run(Task task)
        {
            pumpUntil(() => task.IsCompleted);
            // GetResult rethrows the task's own exception instead of an AggregateException.
            task.GetAwaiter().GetResult();
        }

        void pumpUntil(Func<bool> condition)
        {
            // Ten seconds; the assert fails the test if the condition never holds by then.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                // Iterates a copy, so the list may change while the pumps run.
                foreach (var pump in _pumps.ToArray())
                    pump();
                Thread.Sleep(2);
            }
        }

        [Fact]
        public void LanRoomPropsGameStartAndDataReachTheOtherPlayer()
        {
            var host = lanClient();
            var client = lanClient();
            run(host.createOnlineRoom("Room", "secret", 0));
            run(host.SetRoomPropBatch(new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(RoomDataPropName.Option.TimeoutForTurn.ToString(), 75),
            }));
            run(client.joinRoom("127.0.0.1", host.port, "secret"));
            Assert.True(host.isRoomOwner);
            Assert.False(client.isRoomOwner);
            // The host learns of the join through pumped messages, so its player count is polled
            // rather than read right after the join.
            pumpUntil(() => host.room.playerDataList.Count == 2);
            Assert.Equal(75, client.room.getTimeoutForTurn());

            // A player prop set as an int reads back as an int on the other side.
            run(client.SetPlayerProp(RoomPlayerDataHelper.PROP_LOAD_STATE, (int)PlayerLoadState.Download));
            pumpUntil(() => host.room.getPlayer(client.localPlayer.id).getLoadState() == PlayerLoadState.Download);
            string changed = null;
            client.PostRoomPropChange += (name, value) => changed = name;
            run(host.SetRoomProp(RoomDataPropName.Option.RandomSeed.ToString(), 123456));
            // The client's handler records the changed prop's name, so this wait ends once the
            // seed change has arrived.
            pumpUntil(() => changed == RoomDataPropName.Option.RandomSeed.ToString());
            Assert.Equal(123456, client.room.getRandomSeed());

            int started = 0;
            host.onGameStart += () => started++;
            client.onGameStart += () => started++;
            run(host.curNetwork.GameStart());
            // Both peers must raise onGameStart before the test goes on.
            pumpUntil(() => started == 2);
            byte[] received = null;
            host.OnReceiveData += (id, data) => { received = data; return Task.CompletedTask; };
            // Send's result must equal the bytes sent, and the host's OnReceiveData handler must
            // fire as well.
            Assert.Equal(new byte[] { 4, 2 }, run(client.curNetwork.Send(new byte[] { 4, 2 })));
            pumpUntil(() => received != null);

            // The client leaves; the host sees one player again.
            client.quitRoom();
            pumpUntil(() => host.room.playerDataList.Count == 1);
            // The client's room is null as soon as quitRoom returns.
            Assert.Null(client.room);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var host = lanClient();
            var client = lanClient();
            run(host.createOnlineRoom("Room", "secret", 0));
            // Not passed to run(), which would rethrow. The join task is polled instead so that
            // its exception can be inspected.
            var join = client.joinRoom("127.0.0.1", host.port, "wrong");
            pumpUntil(() => join.IsCompleted);
            Assert.Contains("房间密码错误", join.Exception.InnerException.Message);
            Assert.Null(client.room);
            // The host's room still holds only the host.
            Assert.Single(host.room.playerDataList);
        }

        [Fact]
        public void CardPoolSuggestionAndResourceTransfer()
        {
            var hostResources = new Resources();
            var host = lanClient(hostResources);
            var client = lanClient();
            run(host.createOnlineRoom("Room", "", 0));
            // The room has an empty password, and the client joins with null.
            run(client.joinRoom("127.0.0.1", host.port, null));

            CardPoolSuggestion suggested = null, answered = null;
            int suggester = 0;
            host.OnSuggestCardPools += (id, s) => (suggester, suggested) = (id, s);
            // A refusal leaves answered null, so the wait below ends only on an accepted
            // suggestion.
            client.OnCardPoolsSuggestionAnwsered += (s, agree) => answered = agree ? s : null;
            run(client.SuggestCardPools(new CardPoolSuggestion(new[] { new CardPoolInfoPack(77, "Homebrew", 2, null) })));
            pumpUntil(() => suggested != null);
            // The host sees the suggesting player's id and pool 77.
            Assert.Equal((client.localPlayer.id, 77L), (suggester, suggested.cardPools.Single().cardPoolId));
            run(host.AnwserCardPoolsSuggestion(suggester, suggested, true));
            pumpUntil(() => answered != null);

            // The suggesting player uploads the pool to the host; the host serves it back.
            Assert.False(run(client.ResourceExistsAsync(ResourceType.CardPool, "77_2")));
            run(client.UploadResourceAsync(ResourceType.CardPool, "77_2", new byte[] { 7, 7 }));
            // The upload landed in the host's own store, which the client reaches through the
            // room.
            Assert.Equal(new byte[] { 7, 7 }, hostResources.files["card/77_2"]);
            Assert.Equal(new[] { true, false }, run(client.ResourceBatchExistsAsync(new[] { Tuple.Create(ResourceType.CardPool, "77_2"), Tuple.Create(ResourceType.Texture, "missing") })));
            Assert.Equal(new byte[] { 7, 7 }, run(client.GetResourceAsync(ResourceType.CardPool, "77_2")));
            var missing = client.GetResourceAsync(ResourceType.Sound, "missing");
            pumpUntil(() => missing.IsCompleted);
            Assert.IsType<FileNotFoundException>(missing.Exception.InnerException);
        }

        [Fact]
        public void OnlineRoomRefusesAWrongPasswordAndPassesResources()
        {
            var server = new GameServer(new ServerOptions());
            // Wait blocks until the server has started; the server is disposed with the peers.
            server.StartAsync().Wait();
            _disposables.Add(server);
            var owner = new NetworkingLogic(server.BaseUri, "1.0.0", null);
            var guest = new NetworkingLogic(server.BaseUri, "1.0.0", null);
            _pumps.Add(owner.update);
            _pumps.Add(guest.update);
            // Both peers log in as guests before switching to online mode.
            Assert.True(run(owner.GuestLogin()));
            Assert.True(run(guest.GuestLogin()));

            owner.SwitchMode(false);
            run(owner.CreateRoom("Online", "pw", 1));
            LobbyRoomDataList list = null;
            guest.onRoomListChange += l => list = l;
            guest.SwitchMode(false);
            guest.ReloadRoomList();
            pumpUntil(() => list != null);
            var lobby = list.Values.Single();
            // The lobby masks the password and reports the mode the owner created the room with.
            Assert.Equal(("******", 1), (lobby.Password, lobby.Mode));
            // A wrong password fails the join, and the right one then succeeds on the same peer.
            Assert.ThrowsAny<Exception>(() => run(guest.JoinRoom(lobby.RoomID, "bad")));
            run(guest.JoinRoom(lobby.RoomID, "pw"));
            // No turn timeout was set for this room, so the guest reads HearthstoneOption's
            // default.
            Assert.Equal((int)new HearthstoneOption().timeoutForTurn, guest.CurrentRoom.getTimeoutForTurn());
            pumpUntil(() => owner.CurrentRoom.playerDataList.Count == 2);

            // Resources go through the server's room: one player uploads, the other fetches.
            run(guest.roomClient.UploadResourceAsync(ResourceType.Texture, "card_art", new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, run(owner.roomClient.GetResourceAsync(ResourceType.Texture, "card_art")));
            guest.QuitRoom();
            // The owner sees the quit once the server's update has been pumped through.
            pumpUntil(() => owner.CurrentRoom.playerDataList.Count == 1);
        }
    }
}
