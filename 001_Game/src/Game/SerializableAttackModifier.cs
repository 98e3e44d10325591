/*
 * Serializable form of an AttackModifier, tagged "AttackModifier" for BSON. Deserializing builds
 * the modifier from getDefaultValue() and isSet and then restores relatedPropName, which the
 * constructor does not take.
 */
using MessagePack;
using MongoDB.Bson.Serialization.Attributes;
using System;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    [System.Serializable]
    [MessagePackObject]
    [BsonDiscriminatorAttribute("AttackModifier")]
    public class SerializableAttackModifier : SerializableIntPropModifier
    {
        public SerializableAttackModifier() : base() { }
        public SerializableAttackModifier(AttackModifier modifier) : base(modifier) { }

        public override PropModifier deserialize()
        {
            var modifier = (PropModifier)new AttackModifier(getDefaultValue(), isSet);
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }
}
