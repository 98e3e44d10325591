/*
 * Describes a lobby room for MessagePack transfer: address, id, owner, player counts, name,
 * password and mode. IP, Port and RoomID have private setters, so after construction only SetIP
 * changes the address. ToMaskedData yields a copy that hides the password text.
 */
using System;

namespace TouhouCardEngine
{
    [MessagePack.MessagePackObject]
public class LobbyRoomData
{
	[MessagePack.Key(0)]
	public string IP { get; private set; }

	[MessagePack.Key(1)]
	public int Port { get; private set; }

	[MessagePack.Key(2)]
	public string RoomID { get; private set; }
	
	[MessagePack.Key(3)]
	public int OwnerId { get; set; } = 1;

	[MessagePack.Key(4)]
	public int MaxPlayerCount { get; set; }

	[MessagePack.Key(5)]
	public int PlayerCount { get; set; }

	[MessagePack.Key(6)]
	public string RoomName { get; set; }

	/// <summary>
	/// Derived from Password and left out of serialization, so a receiver recomputes it from
	/// whatever Password arrives.
	/// </summary>
	[MessagePack.IgnoreMember]
	public bool IsLocked => !string.IsNullOrEmpty(Password);

	[MessagePack.Key(7)]
	public string Password { get; set; }

	[MessagePack.Key(8)]
	public int Mode { get; set; }

	public LobbyRoomData(int owner)
	{
		this.RoomID = Guid.Empty.ToString();
		this.OwnerId = owner;
	}

	public LobbyRoomData(String ip, int port, String id, int owner, string name = "", string password = "", int mode = 0)
	{
		this.IP = ip;
		this.Port = port;
		this.RoomID = id;
		this.OwnerId = owner;
		this.RoomName = name;
		this.Password = password;
		this.Mode = mode;
	}

	public LobbyRoomData(String ip, int port, String id, int owner, int maxPlayer, int players, string name = "", string password = "", int mode = 0)
	{
		this.IP = ip;
		this.Port = port;
		this.RoomID = id;
		this.OwnerId = owner;
		this.RoomName = name;
		this.Password = password;
		this.MaxPlayerCount = maxPlayer;
		this.PlayerCount = players;
		this.Mode = mode;
	}

	public void SetIP(string ip)
	{
		this.IP = ip;
	}

	public void SetIP(string ip, int port)
	{
		this.IP = ip;
		this.Port = port;
	}

	/// <summary>
	/// Any non-empty password becomes the fixed mask text, so the copy still reads as locked, while
	/// a null or empty one becomes "" and reads as unlocked.
	/// </summary>
	public LobbyRoomData ToMaskedData()
	{
		return new LobbyRoomData(IP, Port, RoomID, OwnerId, RoomName, IsLocked ? "******" : "")
		{
			PlayerCount = PlayerCount,
			MaxPlayerCount = MaxPlayerCount,
			Mode = Mode
		};
	}
}
}
