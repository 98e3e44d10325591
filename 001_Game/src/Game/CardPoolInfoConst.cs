/*
 * Wraps raw long and string constants in small separate classes, so that card pool IDs, property
 * getter and setter names, tags, card types, effect tags, event argument references, event
 * variable names and keyword names are distinct types instead of bare primitives. Each class
 * passes its value to its NodeConstProxyLong or NodeConstProxyString base and adds an explicit
 * cast from the raw value, so a conversion must be written out, as in (CardType)someString.
 * CardPropertyNameItem is a plain serializable record that pairs a property's value and name with
 * four permission flags.
 */
using System;
using TouhouCardEngine;

#nullable enable

namespace Game
{
    /// <summary>
    /// 卡池ID声明
    /// </summary>
    public class CardPoolIDProxy : NodeConstProxyLong
    {
        public CardPoolIDProxy(long value) : base(value) { }
        /// <summary>
        /// The cast is explicit, so a plain long never becomes a pool ID by accident. Each cast
        /// builds a new instance.
        /// </summary>
        public static explicit operator CardPoolIDProxy(long value)
        {
            return new CardPoolIDProxy(value);
        }
    }
    public class CardPropertySetterName: NodeConstProxyString 
    {
        public CardPropertySetterName(string name) : base(name)
        {

        }
        public static explicit operator CardPropertySetterName(string str)
        {
            return new CardPropertySetterName(str);
        }
    }

    public class CardPropertyGetterName: NodeConstProxyString
    {
        public CardPropertyGetterName(string name) : base(name)
        {

        }
        public static explicit operator CardPropertyGetterName(string str)
        {
            return new CardPropertyGetterName(str);
        }
    }
    public class CardDefinePropertyGetterName : NodeConstProxyString
    {
        public CardDefinePropertyGetterName(string name) : base(name)
        {

        }
        public static explicit operator CardDefinePropertyGetterName(string str)
        {
            return new CardDefinePropertyGetterName(str);
        }
    }
    public class CardDefinePropertySetterName : NodeConstProxyString
    {
        public CardDefinePropertySetterName(string name) : base(name)
        {

        }
        public static explicit operator CardDefinePropertySetterName(string str)
        {
            return new CardDefinePropertySetterName(str);
        }
    }
    [Serializable]
    public struct CardPropertyNameItem
    {
        /// <summary>
        /// The constructor stores value and name as given without any checking, so null or empty
        /// strings pass through.
        /// </summary>
        public string value;
        public string name;
        public bool canGet;
        public bool canSet;
        public bool canDefineGet;
        public bool canDefineSet;
        /// <summary>
        /// If only value and name are given, the defaults make an item that can be read at run time
        /// but not set, and whose definition can be both read and written.
        /// </summary>
        public CardPropertyNameItem(string value, string name, bool canGet = true, bool canSet = false, bool canDefineGet = true, bool canDefineSet = true)
        {
            this.value = value;
            this.name = name;
            this.canGet = canGet;
            this.canSet = canSet;
            this.canDefineGet = canDefineGet;
            this.canDefineSet = canDefineSet;
        }
    }
    /// <summary>
    /// 卡牌的效果tag声明,用于实现判断一张卡牌有无tag等功能
    /// 以前可能会用于加入卡牌与卡牌之间一个桥梁
    /// </summary>
    public class CardTagName : NodeConstProxyString
    {
        public CardTagName(string name) : base(name) { }
        public static explicit operator CardTagName(string str)
        {
            return new CardTagName(str);
        }
    }
    /// <summary>
    /// 卡牌类型的声明
    /// </summary>
    public class CardType : NodeConstProxyString
    {
        public CardType(string name) : base(name)
        {
        }
        public static explicit operator CardType(string str)
        {
            return new CardType(str);
        }
    }
    /// <summary>
    /// 效果tag可选项声明（主要作为编辑器编辑效果的tag时候的提示使用）
    /// </summary>
    [Serializable]
    public class EffectTag : NodeConstProxyString
    {
        [Obsolete("请使用value。该属性仅用于序列化兼容，之后会移除该属性")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnoreIfNull]
        [MessagePack.IgnoreMember]
        public string effectTag { get => null; set => this.value = value; }

        public EffectTag(string value) : base(value)
        {
        }


        public static explicit operator EffectTag(string value)
        {
            return new EffectTag(value);
        }

    }

    /// <summary>
    /// 事件参数引用声明
    /// </summary>
    [Serializable]
    [Obsolete]
    public class EventArgReference: NodeConstProxyString
    {
        [Obsolete("请使用value。该属性仅用于序列化兼容，之后会移除该属性")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnoreIfNull]
        [MessagePack.IgnoreMember]
        public string eventName { get => null; set => this.value = value; }
        public EventArgReference(string value) : base(value)
        {

        }
        public static explicit operator EventArgReference(string str)
        {
            return new EventArgReference(str);
        }
    }

    /// <summary>
    /// 事件参数传递变量名称声明
    /// 事件参数在结算过程中作为参数广泛传递
    /// 当发生事件时，如果效果需要随事件传递参数，是通过参数变量来传递的
    /// 参数变量本质是个字符串key，指向EventArg中的EventArgs这个字典中的value。
    /// 比如，一个效果发生了调整力量的动作，并把这个已经调整的力量放在参数变量X中，那么这个参数名X的声明就涉及这里。
    /// </summary>
    [Serializable]
    public class EventVarName : NodeConstProxyString
    {
        /// <summary>
        /// The wrapped string is the dictionary key described above. No checking is done here, so
        /// an empty or null name is passed to the base as given.
        /// </summary>
        public EventVarName(string value) : base(value)
        {
        }

        public static explicit operator EventVarName(string str)
        {
            return new EventVarName(str);
        }
    }

    /// <summary>
    /// 关键字声明
    /// </summary>
    public class KeywordName : NodeConstProxyString
    {
        public KeywordName(string name) : base(name)
        {

        }
        public static explicit operator KeywordName(string str)
        {
            return new KeywordName(str);
        }
    }
}
