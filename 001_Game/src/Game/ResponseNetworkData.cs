/*
 * Wraps one IResponse under MessagePack key 0 so that it can travel as INetworkData.
 */
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 远程游戏中一名玩家的响应（带着它的playerId），经房间发给其他玩家
    /// </summary>
    [MessagePackObject]
    public class ResponseNetworkData : INetworkData
    {
        [Key(0)]
        public IResponse response { get; set; }
    }
}
