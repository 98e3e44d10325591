using System;
using System.Collections.Generic;
using MessagePack;
using TouhouCardEngine.Interfaces;

namespace TouhouCardEngine
{
    public enum RoomPlayerType
    {
        Player,
        AI,
        Guest
    }
    /// <summary>
    /// 房间中一名玩家的数据
    /// </summary>
    [Serializable, MessagePackObject]
    public class RoomPlayerData : IRoomPlayer
    {
        [Key(0)]
        public int id { get; set; }
        [Key(1)]
        public string name { get; set; }
        [Key(2)]
        public RoomPlayerType type { get; set; }
        [Key(3)]
        public Dictionary<string, object> propDict { get; set; } = new Dictionary<string, object>();

        [SerializationConstructor]
        public RoomPlayerData(int id, string name, RoomPlayerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
        }

        public bool hasProp(string name) => propDict.ContainsKey(name);
        public T getProp<T>(string name)
        {
            if (propDict.TryGetValue(name, out var value) && value is T t)
                return t;
            return default;
        }
        public void setProp(string name, object value)
        {
            propDict[name] = value;
        }
    }
}
