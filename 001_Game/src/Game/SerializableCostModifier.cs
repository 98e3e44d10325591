/*
 * Serializable form of a CostModifier, tagged "CostModifier" for BSON. Deserializing builds the
 * modifier from getDefaultValue() and isSet and then restores relatedPropName.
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
    [BsonDiscriminatorAttribute("CostModifier")]
    public class SerializableCostModifier : SerializableIntPropModifier
    {
        /// <summary>
        /// The delegate is kept out of MessagePack by IgnoreMember and out of BSON while null, and
        /// deserialize never reads it, so it is not carried into the rebuilt CostModifier.
        /// </summary>
        [IgnoreMember]
        [Obsolete]
        [BsonIgnoreIfNull]
        public CheckConditionDelegate onCheckCondition;
        public SerializableCostModifier() : base() { }
        public SerializableCostModifier(CostModifier modifier) : base(modifier) { }

        public override PropModifier deserialize()
        {
            var modifier = (PropModifier)new CostModifier(getDefaultValue(), isSet);
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }
}
