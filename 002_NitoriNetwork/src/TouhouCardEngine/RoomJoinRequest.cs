/*
 * Carries a player's request to join a room, either as MessagePack or through a LiteNetLib byte
 * stream. Write and the reader constructor must keep the same order: room id, password and session
 * as strings, then the player as length-prefixed MessagePack bytes.
 */
using LiteNetLib.Utils;
using MessagePack;

namespace TouhouCardEngine
{
    [MessagePackObject]
public struct RoomJoinRequest
{
	[Key(0)]
	public string roomID;
	[Key(1)]
	public string roomPassword;
	[Key(2)]
	public string session;
	[Key(3)]
	public RoomPlayerData player;
	[IgnoreMember]
	public int uid => player.id;
		
	public void Write(NetDataWriter writer)
	{
		writer.Put(roomID);
		writer.Put(roomPassword);
		writer.Put(session);
		writer.PutBytesWithLength(MessagePackSerializer.Serialize(player));
	}

	public RoomJoinRequest(string roomID, string roomPassword, string session, RoomPlayerData player)
	{
		this.roomID = roomID;
		this.roomPassword = roomPassword;
		this.session = session;
		this.player = player;
	}
	
	public RoomJoinRequest(NetDataReader reader)
	{
		roomID = reader.GetString();
		roomPassword = reader.GetString();
		session = reader.GetString();
		player = MessagePackSerializer.Deserialize<RoomPlayerData>(reader.GetBytesWithLength());
	}
}
}
