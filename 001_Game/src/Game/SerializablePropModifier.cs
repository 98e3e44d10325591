/*
 * Defines MessagePack and BSON forms of property modifiers and turns each back into its engine
 * modifier. The abstract base holds two property names and is read through union tags 0 to 7, one
 * per concrete class, so those tags must stay fixed. A generic layer adds the change amount and a
 * legacy fallback. Key indices stack: 0 and 1 in the base, 2 in the generic layer, 3 in the
 * leaves. Each leaf copies its extra field in its constructor and rebuilds the matching modifier
 * in deserialize, setting relatedPropName afterwards because the constructors are not given it.
 */
using MessagePack;
using System;
using TouhouCardEngine;
using TouhouHeartstone;
using MongoDB.Bson.Serialization.Attributes;

namespace Game
{
    /// <summary>
    /// 可序列化属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]

    [Union(0, typeof(SerializableCustomPropertyModifier))]
    [Union(1, typeof(SerializableKeywordsModifier))]
    [Union(2, typeof(SerializableAttackModifier))]
    [Union(3, typeof(SerializableDamageReduceModifier))]
    [Union(4, typeof(SerializableCostModifier))]
    [Union(5, typeof(SerializableLifeModifier))]
    [Union(6, typeof(SerializableSpellDamageModifier))]
    [Union(7, typeof(SerializableTagModifier))]
    public abstract class SerializablePropModifier
    {
        [Key(0)] public string relatedPropName; // 关联属性名
        [Key(1)] public string propertyName; // 属性名

        public SerializablePropModifier()
        {
        }

        /// <summary>
        /// Copies only the two names; each subclass constructor copies its own flag or type.
        /// </summary>
        public SerializablePropModifier(PropModifier modifier)
        {
            relatedPropName = modifier.relatedPropName;
            propertyName = modifier.propertyName;
        }

        /// <summary>
        /// Each implementation builds a new engine modifier from the stored fields on every call.
        /// </summary>
        public abstract PropModifier deserialize();
    }

    /// <summary>
    /// 可序列化属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public abstract partial class SerializablePropModifier<T> : SerializablePropModifier
    {
        [Key(2)] public T defaultValue; // 变化量

        /// <summary>
        /// MessagePack ignores this field and BSON omits it when default. Only getDefaultValue
        /// reads it, as a fallback source for the amount.
        /// </summary>
        [IgnoreMember, Obsolete, BsonIgnoreIfDefault] public T value; // 设置值

        public SerializablePropModifier()
        {
        }

        /// <summary>
        /// Returns defaultValue unless it equals default(T) while value does not, in which case
        /// value is used. For int: defaultValue 0 with value 3 gives 3, defaultValue 2 with value 3
        /// gives 2, and both 0 gives 0. For object or string[] the default is null, so a null
        /// defaultValue falls back to a non-null value.
        /// </summary>
        protected T getDefaultValue()
        {
            var zero = default(T);

            return (object.Equals(defaultValue, zero) && !object.Equals(value, (T) zero)) ? value : defaultValue;
        }
    }

    /// <summary>
    /// 可序列化自定义属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    [BsonDiscriminator("CustomPropertyModifier")]
    public class SerializableCustomPropertyModifier : SerializablePropModifier<object>
    {
        /// <summary>
        /// Copied from and passed back to the engine modifier's isSet flag unchanged.
        /// </summary>
        [Key(3)] public bool isSet;

        public SerializableCustomPropertyModifier()
        {
        }

        public SerializableCustomPropertyModifier(CustomPropertyModifier modifier) : base(modifier)
        {
            isSet = modifier.isSet;
        }

        public override PropModifier deserialize()
        {
            // Resolves the amount through getDefaultValue, so the legacy value can stand in for an
            // unset one.
            var modifier = new CustomPropertyModifier(propertyName, getDefaultValue(), isSet);
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }

    /// <summary>
    /// 可序列化减伤属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    [BsonDiscriminator("DamageReduceModifier")]
    public class SerializableDamageReduceModifier : SerializableIntPropModifier
    {
        public SerializableDamageReduceModifier()
        {
        }

        public SerializableDamageReduceModifier(DamageReduceModifier modifier) : base(modifier)
        {
        }

        public override PropModifier deserialize()
        {
            // Rebuilds with the resolved int amount and the isSet flag inherited from
            // SerializableIntPropModifier.
            var modifier = new DamageReduceModifier(getDefaultValue(), isSet);
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }

    /// <summary>
    /// 可序列化Int属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public abstract class SerializableIntPropModifier : SerializablePropModifier<int>
    {
        /// <summary>
        /// Shared by the int modifiers; each leaf passes it to its engine constructor.
        /// </summary>
        [Key(3)] public bool isSet;
        [IgnoreMember, Obsolete] public int minValue;
        [IgnoreMember, Obsolete] public int maxValue;

        public SerializableIntPropModifier()
        {
        }

        public SerializableIntPropModifier(IntPropModifier modifier) : base(modifier)
        {
            isSet = modifier.isSet;
        }
    }

    /// <summary>
    /// 可序列化关键词属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    [BsonDiscriminator("KeywordsModifier")]
    public class SerializableKeywordsModifier : SerializablePropModifier<string[]>
    {
        /// <summary>
        /// The engine ModifyType enum stored as its int value; deserialize casts it back, so the
        /// enum member numbers must stay stable.
        /// </summary>
        [Key(3)] public int modifyType;

        public SerializableKeywordsModifier()
        {
        }

        public SerializableKeywordsModifier(KeywordsModifier modifier) : base(modifier)
        {
            modifyType = (int) modifier.modifyType;
        }

        public override PropModifier deserialize()
        {
            // An int that names no enum member still casts without error and yields an unnamed
            // ModifyType value.
            var modifier = new KeywordsModifier((KeywordsModifier.ModifyType) modifyType, getDefaultValue());
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }

    /// <summary>
    /// 可序列化生命值属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    [BsonDiscriminator("LifeModifier")]
    public class SerializableLifeModifier : SerializableIntPropModifier
    {
        public SerializableLifeModifier()
        {
        }

        public SerializableLifeModifier(LifeModifier modifier) : base(modifier)
        {
        }

        public override PropModifier deserialize()
        {
            // Same pattern as the other int modifiers: resolved amount plus isSet, then the
            // related name.
            var modifier = new LifeModifier(getDefaultValue(), isSet);
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }

    /// <summary>
    /// 可序列化法术伤害属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    [BsonDiscriminator("SpellDamageModifier")]
    public class SerializableSpellDamageModifier : SerializableIntPropModifier
    {
        public SerializableSpellDamageModifier()
        {
        }

        public SerializableSpellDamageModifier(SpellDamageModifier modifier) : base(modifier)
        {
        }

        public override PropModifier deserialize()
        {
            var modifier = new SpellDamageModifier(getDefaultValue(), isSet);
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }

    /// <summary>
    /// 可序列化标签属性修改器
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableTagModifier : SerializablePropModifier<string[]>
    {
        /// <summary>
        /// Same int-encoded enum as the keywords modifier, here for TagModifier.ModifyType.
        /// </summary>
        [Key(3)] public int modifyType;

        public SerializableTagModifier()
        {
        }

        public SerializableTagModifier(TagModifier modifier) : base(modifier)
        {
            modifyType = (int) modifier.modifyType;
        }

        public override PropModifier deserialize()
        {
            // The tag array comes through getDefaultValue, so a null defaultValue falls back to a
            // non-null legacy value.
            var modifier = new TagModifier((TagModifier.ModifyType) modifyType, getDefaultValue());
            modifier.relatedPropName = relatedPropName;
            return modifier;
        }
    }
}
