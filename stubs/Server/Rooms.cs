// Stand-in server, part 3: the online rooms it creates, lists and hosts. Each room is served by
// NitoriNetwork's own room host (LANNetworking) on a port of its own, without a local player;
// players join with their session, which gives their user id and name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using NitoriNetwork.Common;
using TouhouCardEngine;

namespace StandInServer
{
    public partial class GameServer
    {
        /// <summary>A hosted online room: joins need a valid session and this room's id.</summary>
        class OnlineRoom : LANNetworking
        {
            readonly GameServer _server;
            /// <summary>Someone has been in the room.</summary>
            public bool joined;

            public OnlineRoom(GameServer server) : base("OnlineRoom")
            {
                _server = server;
                resProvider = server._roomResources;
            }

            protected override string checkJoinRequest(ref RoomJoinRequest request)
            {
                if (request.roomID != roomId)
                    return "Room not found.";
                User user;
                lock (_server._lock)
                    user = _server._sessions.TryGetValue(request.session ?? "", out int uid) ? _server._users.FirstOrDefault(u => u.uid == uid) : null;
                if (user == null)
                    return ERROR_NO_SESSION;
                request.player = new RoomPlayerData(user.uid, user.nickname, RoomPlayerType.Player);
                return base.checkJoinRequest(ref request);
            }
        }

        readonly List<OnlineRoom> _rooms = new List<OnlineRoom>();
        readonly MemoryResources _roomResources = new MemoryResources();
        Timer _roomTimer;

        void mapRooms(WebApplication app)
        {
            _roomTimer = new Timer(_ => pollRooms(), null, 0, 10);
            app.MapGet("/api/rooms", (HttpContext c) =>
            {
                lock (_rooms)
                    return ok(_rooms.Where(r => r.hostedRoom != null).Select(r => lobbyData(r, c).ToMaskedData()).ToArray());
            });
            app.MapPost("/api/rooms", async (HttpContext c) =>
            {
                var body = await readDocument(c);
                OnlineRoom created = null;
                var result = withUser(c, user =>
                {
                    var room = new OnlineRoom(this);
                    if (!room.start())
                        return fail(500, "Can't open a port for the room.");
                    var data = new RoomData { ownerId = user.uid, maxPlayerCount = 2 };
                    data.setProp("RoomName", body.GetValue("name", "").AsString);
                    data.setProp(PROP_ROOM_PASSWORD, body.GetValue("password", "").AsString);
                    data.setProp("RoomMode", body.GetValue("mode", 0).ToInt32());
                    room.CreateRoom(data, null);
                    created = room;
                    return ok(lobbyData(room, c));
                });
                // Added outside the user lock: the rooms' pump takes the rooms' lock, then the user lock.
                if (created != null)
                    lock (_rooms)
                        _rooms.Add(created);
                return result;
            });
        }

        const string PROP_ROOM_PASSWORD = LANNetworking.PROP_ROOM_PASSWORD;

        static LobbyRoomData lobbyData(OnlineRoom room, HttpContext c)
        {
            var data = room.hostedRoom;
            data.tryGetProp("RoomName", out string name);
            data.tryGetProp(PROP_ROOM_PASSWORD, out string password);
            data.tryGetProp("RoomMode", out int mode);
            return new LobbyRoomData(c.Request.Host.Host, room.net.LocalPort, room.roomId, data.ownerId, data.maxPlayerCount, data.playerDataList.Count, name, password, mode);
        }

        /// <summary>Pumps every room; a room that everyone has left is closed.</summary>
        void pollRooms()
        {
            lock (_rooms)
            {
                foreach (var room in _rooms.ToArray())
                {
                    try
                    {
                        room.update();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Room error: " + e);
                    }
                    int players = room.hostedRoom?.playerDataList.Count ?? 0;
                    room.joined |= players > 0;
                    if (room.joined && players == 0)
                    {
                        room.DestroyRoom();
                        room.Dispose();
                        _rooms.Remove(room);
                    }
                }
            }
        }

        void stopRooms()
        {
            _roomTimer?.Dispose();
            lock (_rooms)
            {
                foreach (var room in _rooms)
                    room.Dispose();
                _rooms.Clear();
            }
        }
    }

    /// <summary>The resources that players of online rooms upload, in memory.</summary>
    class MemoryResources : IResourceProvider
    {
        readonly Dictionary<string, byte[]> _data = new Dictionary<string, byte[]>();

        public System.IO.Stream OpenReadResource(string resType, string resID)
        {
            lock (_data)
                return _data.TryGetValue(resType + "/" + resID, out var bytes) ? new System.IO.MemoryStream(bytes, false) : throw new System.IO.FileNotFoundException(resID);
        }

        public System.IO.Stream OpenWriteResource(string resType, string resID, long size) => new Upload(this, resType + "/" + resID);

        public bool ResourceInfo(string resType, string resID, out long size)
        {
            lock (_data)
            {
                bool found = _data.TryGetValue(resType + "/" + resID, out var bytes);
                size = bytes?.Length ?? 0;
                return found;
            }
        }

        /// <summary>Stored once the writer closes it.</summary>
        class Upload : System.IO.MemoryStream
        {
            readonly MemoryResources _owner;
            readonly string _key;
            public Upload(MemoryResources owner, string key) { _owner = owner; _key = key; }
            protected override void Dispose(bool disposing)
            {
                lock (_owner._data)
                    _owner._data[_key] = ToArray();
                base.Dispose(disposing);
            }
        }
    }
}
