using System;
using System.Collections.Generic;
using MessagePack;

namespace TouhouCardEngine
{
    /// <summary>
    /// 房间的数据：房主、人数上限、玩家列表与房间属性
    /// </summary>
    [Serializable, MessagePackObject]
    public class RoomData
    {
        [Key(0)]
        public int ownerId { get; set; }

        [Key(1)]
        public int maxPlayerCount { get; set; }

        [Key(2)]
        public List<RoomPlayerData> playerDataList { get; set; } = new List<RoomPlayerData>();

        [Key(3)]
        public Dictionary<string, object> propDict { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// 没有这个玩家时返回null
        /// </summary>
        public RoomPlayerData getPlayer(int id)
        {
            return playerDataList.Find(p => p.id == id);
        }

        public void setProp(string name, object value)
        {
            propDict[name] = value;
        }

        /// <summary>
        /// 属性不存在或不是T时返回false
        /// </summary>
        public bool tryGetProp<T>(string name, out T value)
        {
            if (propDict.TryGetValue(name, out var obj) && obj is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }
    }
}
