/*
 * Holds a room's owner, capacity, players and free-form properties, serialized with MessagePack.
 * Properties live in propDict but are written through proxiedPropDict, which wraps non-primitive
 * values as ObjectProxy and unwraps them on read. tryCast lets readers get numbers back as the
 * type they ask for. RoomPlayerData reuses these helpers.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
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

        [IgnoreMember]
        public Dictionary<string, object> propDict { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// 序列化时的房间属性：属性值经ObjectProxy包装，反序列化后还原为原来的类型
        /// </summary>
        [Key(3)]
        public Dictionary<string, object> proxiedPropDict
        {
            // Builds a new dictionary on every read, so edits to the result never reach propDict.
            get => proxy(propDict);
            // convertBack turns a null input into an empty dictionary.
            set => propDict = convertBack(value);
        }

        /// <summary>
        /// 没有这个玩家时返回null
        /// </summary>
        public RoomPlayerData getPlayer(int id)
        {
            // Returns the first player with a matching id.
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
            if (propDict.TryGetValue(name, out var obj) && tryCast(obj, out value))
                return true;
            value = default;
            return false;
        }

        /// <summary>
        /// MessagePack把整数读回为能容纳它的最小类型，所以数值转换为要求的类型，比如byte转为int
        /// </summary>
        internal static bool tryCast<T>(object obj, out T value)
        {
            if (obj is T t)
            {
                value = t;
                return true;
            }
            // A Nullable<T> target converts to its underlying type. For example, a stored byte 5
            // read as int fails the direct check, and ChangeType then yields 5.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (obj != null && obj.GetType().IsPrimitive && (type.IsPrimitive || type.IsEnum))
            {
                try
                {
                    // Enum targets go through Enum.ToObject. Any conversion failure, such as an
                    // overflow, falls through and returns false.
                    value = (T)(type.IsEnum ? Enum.ToObject(type, obj) : Convert.ChangeType(obj, type));
                    return true;
                }
                catch (Exception)
                {
                }
            }
            value = default;
            return false;
        }
        /// <summary>
        /// A null dictionary stays null here.
        /// </summary>
        internal static Dictionary<string, object> proxy(Dictionary<string, object> props) => props?.ToDictionary(p => p.Key, p => proxyValue(p.Value));
        /// <summary>
        /// 同ObjectProxy.TryProxy，但能在序列化过程中调用：MessagePack序列化为byte[]时使用线程内共用的缓冲区，
        /// 嵌套调用会覆盖外层的数据，所以这里写入自己的缓冲区
        /// </summary>
        private static object proxyValue(object value)
        {
            // Null, existing proxies, strings, decimals, DateTimes and primitives are left as they
            // are. Anything else is serialized by its runtime type and wrapped with that type's
            // full name.
            if (value == null || value is ObjectProxy || value is string || value is decimal || value is DateTime || value.GetType().IsPrimitive)
                return value;
            var buffer = new ArrayBufferWriter<byte>();
            MessagePackSerializer.Serialize(value.GetType(), buffer, value);
            return new ObjectProxy(value.GetType().FullName, buffer.WrittenSpan.ToArray());
        }
        internal static Dictionary<string, object> convertBack(Dictionary<string, object> props) => props?.ToDictionary(p => p.Key, p => ObjectProxy.TryConvertBack(p.Value)) ?? new Dictionary<string, object>();
    }
}
