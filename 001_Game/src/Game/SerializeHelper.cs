/*
 * Maps runtime effects, rule logics, graph nodes and property modifiers to their serializable
 * counterparts by matching the runtime type. It also converts property dictionaries to and from
 * proxied values. A type with no matching arm throws ArgumentException naming that type.
 */
using TouhouHeartstone;
using TouhouCardEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Game
{
    public static class SerializeHelper
    {
        /// <summary>
        /// A null effect matches no type pattern and reaches the discard arm, where
        /// effect.GetType() throws NullReferenceException rather than ArgumentException; the other
        /// switches behave the same way.
        /// </summary>
        public static SerializableEffect ToSerializable(GeneratedEffect effect) => effect switch
        {
            GeneratedActiveEffect a => new SerializableActiveEffect(a),
            GeneratedEventEffect a => new SerializableEventEffect(a),
            GeneratedAura a => new SerializableAuraEffect(a),
            GeneratedPassiveEffect a => new SerializablePassiveEffect(a),
            _ => throw new ArgumentException($"无法序列化未知类型的效果{effect.GetType().Name}"),
        };

        public static SerializableGeneratedRuleLogic ToSerializable(GeneratedRuleLogic logic) => logic switch
        {
            GeneratedRuleGameLogic a => new SerializableGeneratedRuleGameLogic(a),
            GeneratedRuleEventLogic a => new SerializableGeneratedRuleEventLogic(a),
            _ => throw new ArgumentException($"无法序列化未知类型的规则逻辑{logic.GetType().Name}"),
        };

        /// <summary>
        /// Arms are tested top to bottom and the first matching type pattern wins. A node type
        /// deriving from a type listed higher up would therefore be serialized by that earlier arm,
        /// so reordering arms can change the serialized type.
        /// </summary>
        public static SerializableNode ToSerializable(this Node node) => node switch
        {
            GeneratedActionEntryNode a => new SerializableGeneratedEntryNode(a),
            ActionNode a => new SerializableActionNode(a),
            GeneratedActionReturnNode a => new SerializableGeneratedReturnNode(a),
            GameRuleEntryNode a => new SerializableGameRuleEntryNode(a),
            ActiveEntryNode a => new SerializableActiveEntryNode(a),
            EventRuleEntryNode a => new SerializableEventRuleEntryNode(a),
            AuraEntryNode a => new SerializableAuraEntryNode(a),
            EventEntryNode a => new SerializableEventEntryNode(a),
            PassiveEntryNode a => new SerializablePassiveEntryNode(a),
            _ => throw new ArgumentException($"无法序列化未知类型的节点{node.GetType().Name}"),
        };

        public static SerializablePropModifier ToSerializable(PropModifier propModifier) => propModifier switch
        {
            CustomPropertyModifier a => new SerializableCustomPropertyModifier(a),
            KeywordsModifier a => new SerializableKeywordsModifier(a),
            TagModifier a => new SerializableTagModifier(a),
            AttackModifier a => new SerializableAttackModifier(a),
            DamageReduceModifier a => new SerializableDamageReduceModifier(a),
            CostModifier a => new SerializableCostModifier(a),
            LifeModifier a => new SerializableLifeModifier(a),
            SpellDamageModifier a => new SerializableSpellDamageModifier(a),
            _ => throw new ArgumentException($"无法序列化未知类型的节点{propModifier.GetType().Name}"),
        };

        /// <summary>
        /// Null input yields null. Otherwise each value is passed through ObjectProxy.TryProxy
        /// under the same key in a new dictionary, and the input dictionary is left unchanged.
        /// </summary>
        public static Dictionary<string, object> ProxyPropDict(Dictionary<string, object> propDict)
            => propDict?.ToDictionary(p => p.Key, p => ObjectProxy.TryProxy(p.Value));
        /// <summary>
        /// Mirrors ProxyPropDict, applying ObjectProxy.TryConvertBack to each value.
        /// </summary>
        public static Dictionary<string, object> UnproxyPropDict(Dictionary<string, object> proxiedDict)
            => proxiedDict?.ToDictionary(p => p.Key, p => ObjectProxy.TryConvertBack(p.Value));
    }
}
