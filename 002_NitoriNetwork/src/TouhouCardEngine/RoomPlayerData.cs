/*
 * Holds one member of a room, with its id, display name and kind (human, AI or guest), plus
 * free-form properties. The properties are serialized through the same ObjectProxy wrapping that
 * RoomData uses.
 */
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
        [IgnoreMember]
        public Dictionary<string, object> propDict { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// 序列化时的玩家属性：属性值经ObjectProxy包装，反序列化后还原为原来的类型
        /// </summary>
        [Key(3)]
        public Dictionary<string, object> proxiedPropDict
        {
            // Returns a new wrapped copy on every read, so edits to it are lost.
            get => RoomData.proxy(propDict);
            set => propDict = RoomData.convertBack(value);
        }

        /// <summary>
        /// MessagePack builds instances through this constructor, with keys 0 to 2 matching its
        /// parameters.
        /// </summary>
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
            // A missing or unconvertible value returns default(T), so use hasProp to tell an
            // absent property from a stored default.
            if (propDict.TryGetValue(name, out var value) && RoomData.tryCast(value, out T t))
                return t;
            return default;
        }
        public void setProp(string name, object value)
        {
            propDict[name] = value;
        }
    }
}
