/*
 * Describes the modifiers that buffs carry for one card property each, which PropModifierHelper
 * folds into the property's value. The base class holds the property name, plus an optional
 * related property whose value on the buff can replace the modifier's own amount. The generic
 * layer holds that amount and can swap references inside it. The subclasses fix the property name
 * and say whether to add, set or remove.
 */
using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 属性修改器：增益对卡牌某个属性的修改。relatedPropName是关联属性名。
    /// </summary>
    public abstract class PropModifier
    {
        protected PropModifier(string propertyName)
        {
            this.propertyName = propertyName;
        }
        public string propertyName { get; }
        public string relatedPropName { get; set; }
        /// <summary>
        /// The copy is shallow, so a string[] defaultValue is shared, and changing its items
        /// through one copy changes the other.
        /// </summary>
        internal PropModifier clone() => (PropModifier)MemberwiseClone();
        /// <summary>
        /// The base version does nothing, so modifiers with no value to replace keep what they
        /// have.
        /// </summary>
        internal virtual void replaceReference(Func<object, bool> match, Func<object, object> replace)
        {
        }
    }
    /// <summary>
    /// 带有变化量的属性修改器。
    /// </summary>
    public abstract class PropModifier<T> : PropModifier
    {
        protected PropModifier(string propertyName, T defaultValue) : base(propertyName)
        {
            this.defaultValue = defaultValue;
        }
        /// <summary>
        /// 变化量。
        /// </summary>
        public T defaultValue { get; set; }
        internal override void replaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            // A matching value comes back replaced, and list items are replaced in place. The is T
            // test keeps the old value when the result is null or of another type.
            if (ReferenceHelper.replaceValue(defaultValue, match, replace) is T value)
                defaultValue = value;
        }
    }
    /// <summary>
    /// 整数属性修改器：isSet为真时把属性设为defaultValue，否则加上defaultValue。
    /// </summary>
    public abstract class IntPropModifier : PropModifier<int>
    {
        protected IntPropModifier(string propertyName, int defaultValue, bool isSet) : base(propertyName, defaultValue)
        {
            this.isSet = isSet;
        }
        /// <summary>
        /// When false the amount is added; for example, AttackModifier(2) on attack 3 gives 5, and
        /// AttackModifier(2, true) gives 2.
        /// </summary>
        public bool isSet { get; set; }
    }
    public class AttackModifier : IntPropModifier
    {
        public AttackModifier(int value, bool isSet = false) : base("attack", value, isSet)
        {
        }
    }
    public class CostModifier : IntPropModifier
    {
        public CostModifier(int value, bool isSet = false) : base("cost", value, isSet)
        {
        }
    }
    public class LifeModifier : IntPropModifier
    {
        public LifeModifier(int value, bool isSet = false) : base("life", value, isSet)
        {
        }
    }
    public class SpellDamageModifier : IntPropModifier
    {
        public SpellDamageModifier(int value, bool isSet = false) : base("spellDamage", value, isSet)
        {
        }
    }
    public class DamageReduceModifier : IntPropModifier
    {
        public DamageReduceModifier(int value, bool isSet = false) : base("damageReduce", value, isSet)
        {
        }
    }
    /// <summary>
    /// 自定义属性修改器：isSet为真时把属性设为defaultValue，否则加上defaultValue。
    /// </summary>
    public class CustomPropertyModifier : PropModifier<object>
    {
        public CustomPropertyModifier(string propertyName, object value, bool isSet) : base(propertyName, value)
        {
            this.isSet = isSet;
        }
        /// <summary>
        /// Same meaning as IntPropModifier.isSet, though only int values are added; for other types
        /// the modifier's value wins only when set or when the property is null.
        /// </summary>
        public bool isSet { get; set; }
    }
    /// <summary>
    /// 关键词修改器：添加、移除或设置卡牌的关键词。
    /// </summary>
    public class KeywordsModifier : PropModifier<string[]>
    {
        /// <summary>
        /// PropModifierHelper casts this to int, so add, remove and set must stay 0, 1 and 2 in
        /// this order.
        /// </summary>
        public enum ModifyType
        {
            add,
            remove,
            set
        }
        public KeywordsModifier(ModifyType modifyType, string[] keywords) : base("keywords", keywords)
        {
            this.modifyType = modifyType;
        }
        public ModifyType modifyType { get; set; }
    }
    /// <summary>
    /// 标签修改器：添加、移除或设置卡牌的标签。
    /// </summary>
    public class TagModifier : PropModifier<string[]>
    {
        /// <summary>
        /// Cast to int in the same way as KeywordsModifier.ModifyType, so the order add, remove,
        /// set must not change.
        /// </summary>
        public enum ModifyType
        {
            add,
            remove,
            set
        }
        public TagModifier(ModifyType modifyType, string[] tags) : base("tags", tags)
        {
            this.modifyType = modifyType;
        }
        public ModifyType modifyType { get; set; }
    }
}
