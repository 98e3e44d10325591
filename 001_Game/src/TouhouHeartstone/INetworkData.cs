namespace TouhouHeartstone
{
    /// <summary>
    /// Data the clients of a room send each other, serialized with MessagePack.
    /// </summary>
    public interface INetworkData
    {
    }
}
