using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 可序列化卡牌定义。effectList is the older (v0.3) layout, read only from old json files and
    /// converted by CardPoolConvertor; effects is the current one.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableCardDefine
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public string type;
        /// <summary>
        /// 值经过ObjectProxy
        /// </summary>
        [Key(2)]
        public Dictionary<string, object> propDict = new Dictionary<string, object>();
        [Key(3)]
        public List<SerializableEffect> effects = new List<SerializableEffect>();
        [IgnoreMember, Obsolete]
        public List<SerializableGeneratedEffect> effectList = new List<SerializableGeneratedEffect>();

        public SerializableCardDefine()
        {
        }

        public SerializableCardDefine(CardDefine define)
        {
            id = define.id;
            type = define.type;
            propDict = define.getPropNames().ToDictionary(n => n, n => ObjectProxy.TryProxy(define.getProp<object>(n)));
            effects = define.getGeneratedEffects().Select(e => SerializeHelper.ToSerializable(e)).ToList();
        }

        /// <summary>
        /// The card pool id is not stored; the caller sets it.
        /// </summary>
        public CardDefine toCardDefine(INodeDefiner definer)
        {
            return new CardDefine(
                id,
                type,
                SerializeHelper.UnproxyPropDict(propDict) ?? new Dictionary<string, object>(),
                effects?.Select(e => e.Deserialize(definer)).ToArray() ?? new GeneratedEffect[0]
            );
        }
    }
}
