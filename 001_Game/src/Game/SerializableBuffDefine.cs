/*
 * Converts a GeneratedBuffDefine to a MessagePack-keyed form and back. The constructor serializes
 * the prop modifiers, effects and exist limits item by item and proxies each prop value.
 * toGeneratedBuffDefine reverses each step, using the given INodeDefiner to rebuild the effects'
 * nodes. It treats a null list or dictionary from loaded data as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 可序列化增益定义。effectList is the older (v0.3) layout, read only from old json files and
    /// converted by CardPoolConvertor; effects is the current one.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableBuffDefine
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public List<SerializablePropModifier> propModifierList = new List<SerializablePropModifier>();
        [Key(2)]
        public List<SerializableEffect> effects = new List<SerializableEffect>();
        [Key(3)]
        public List<SerializableBuffExistLimitDefine> existLimitList = new List<SerializableBuffExistLimitDefine>();
        /// <summary>
        /// 值经过ObjectProxy
        /// </summary>
        [Key(4)]
        public Dictionary<string, object> propDict = new Dictionary<string, object>();
        [IgnoreMember, Obsolete]
        public List<SerializableGeneratedEffect> effectList = new List<SerializableGeneratedEffect>();

        public SerializableBuffDefine()
        {
        }

        public SerializableBuffDefine(GeneratedBuffDefine define)
        {
            id = define.id;
            propModifierList = define.propModifierList.Select(p => SerializeHelper.ToSerializable(p)).ToList();
            effects = define.effectList.Select(e => SerializeHelper.ToSerializable(e)).ToList();
            existLimitList = define.existLimitList.Select(l => new SerializableBuffExistLimitDefine(l)).ToList();
            // Each value goes through ObjectProxy.TryProxy here and comes back through
            // SerializeHelper.UnproxyPropDict on load, so the two calls must stay paired.
            propDict = define.propDict.ToDictionary(p => p.Key, p => ObjectProxy.TryProxy(p.Value));
        }

        /// <summary>
        /// The card pool id is not stored; the caller sets it.
        /// </summary>
        public GeneratedBuffDefine toGeneratedBuffDefine(INodeDefiner definer)
        {
            // SerializableCardPool.toCardPool sets cardPoolId on the result after this method
            // returns.
            var define = new GeneratedBuffDefine(
                0,
                id,
                propModifierList?.Select(p => p.deserialize()).ToArray() ?? new PropModifier[0],
                effects?.Select(e => e.Deserialize(definer)).ToList() ?? new List<GeneratedEffect>()
            );
            // A null stored list or dictionary adds nothing. Props are written by key, so a key
            // that is already present is overwritten rather than duplicated.
            define.existLimitList.AddRange(existLimitList?.Select(l => l.toDefine()) ?? Enumerable.Empty<BuffExistLimitDefine>());
            foreach (var prop in SerializeHelper.UnproxyPropDict(propDict) ?? new Dictionary<string, object>())
                define.propDict[prop.Key] = prop.Value;
            return define;
        }
    }
}
