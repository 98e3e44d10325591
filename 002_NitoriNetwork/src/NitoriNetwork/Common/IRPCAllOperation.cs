/*
 * Collects results from several peers and reports when all have answered.
 */
using LiteNetLib;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 等待多个对端全部回复的操作
    /// </summary>
    public interface IRPCAllOperation
    {
        void addResult(NetPeer peer, object obj);
        bool isAllResponsed();
        object getResults();
    }
}
