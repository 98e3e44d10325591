using MessagePack;

namespace TouhouHeartstone
{
    /// <summary>
    /// Data the clients of a room send each other, serialized with MessagePack.
    /// </summary>
    [Union(0, typeof(Game.ResponseNetworkData))]
    public interface INetworkData
    {
    }
}
