/*
 * Holds one game's replay in memory; SerializableReplayData copies it field by field for storage
 * and rebuilds it through toData.
 */
using System.Collections.Generic;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game.Replays {
    /// <summary>
    /// 一局游戏的回放：游戏选项、玩家和按顺序记录的所有玩家响应
    /// </summary>
    public class ReplayData {
        public int version;
        public HearthstoneOption option;
        public ReplayPlayerData[] players;
        public int playerAId;
        public int playerBId;
        public List<IResponse> responses;
    }
}
