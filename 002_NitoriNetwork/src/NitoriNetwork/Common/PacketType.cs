/*
 * Kinds of packets, for single and broadcast RPC requests and responses.
 */
namespace NitoriNetwork.Common
{
    /// <summary>
    /// 数据包类型，写在每个数据包的开头
    /// </summary>
    public enum PacketType
    {
        rpcRequest,
        rpcResponse,
        rpcBroadcastRequest,
        rpcBroadcastResponse
    }
}
