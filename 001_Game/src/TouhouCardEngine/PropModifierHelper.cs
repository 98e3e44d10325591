/*
 * Works out a card property's value with its buffs applied. It starts from the card's own entry
 * or, if there is none, the define's. It then walks the buffs in the order given and applies each
 * of their modifiers for that property. Each step sees the result of the one before, so a set
 * followed by an add differs from an add followed by a set. The change comes from the buff's
 * related property when there is one, otherwise from the modifier's default, and its effect
 * depends on the modifier's kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// Folds the property modifiers of a card's buffs into its properties.
    /// </summary>
    internal static class PropModifierHelper
    {
        /// <summary>
        /// The card's own value (or else its define's), changed by each buff's modifiers of that
        /// property in the order the buffs were added.
        /// </summary>
        public static object getProp(CardDefine define, IReadOnlyDictionary<string, object> props, IEnumerable<Buff> buffs, string propName)
        {
            if (propName == null)
                return null;
            // A key that is present with a null value stays null; the define is read only when the
            // key is missing.
            if (!props.TryGetValue(propName, out var value))
                value = define?[propName];
            foreach (var buff in buffs)
            {
                foreach (var modifier in buff.getPropModifiers())
                {
                    if (modifier.propertyName == propName)
                        value = apply(modifier, buff, value);
                }
            }
            return value;
        }
        static object apply(PropModifier modifier, Buff buff, object value)
        {
            // A related property that is missing or null on the buff falls back to the modifier's
            // defaultValue.
            object change = modifier.relatedPropName != null && buff.getProp(modifier.relatedPropName) is object related ?
                related : getDefaultValue(modifier);
            switch (modifier)
            {
                case IntPropModifier intModifier:
                    int amount = change is int i ? i : 0;
                    // A value or change that is not an int counts as 0; for example, a value of 3
                    // with an add of 2 gives 5.
                    return intModifier.isSet ? amount : (value is int v ? v : 0) + amount;
                case CustomPropertyModifier custom:
                    if (!custom.isSet && value is int a && change is int b)
                        return a + b;
                    // A non-int add keeps the current value, unless that value is null, in which
                    // case the change is used.
                    return custom.isSet || value == null ? change : value;
                case KeywordsModifier keywords:
                    return modifyArray(value as string[], change as string[], (int)keywords.modifyType);
                case TagModifier tags:
                    return modifyArray(value as string[], change as string[], (int)tags.modifyType);
            }
            return value;
        }
        static object getDefaultValue(PropModifier modifier)
        {
            switch (modifier)
            {
                // Other generic types give null, which later counts as 0 or as an empty array.
                case PropModifier<int> i: return i.defaultValue;
                case PropModifier<string[]> s: return s.defaultValue;
                case PropModifier<object> o: return o.defaultValue;
            }
            return null;
        }
        /// <summary>
        /// 0 adds the items, 1 removes them, 2 sets the array to them.
        /// </summary>
        static string[] modifyArray(string[] value, string[] items, int modifyType)
        {
            value ??= Array.Empty<string>();
            items ??= Array.Empty<string>();
            switch (modifyType)
            {
                // Adding keeps the existing order and appends only new items; for example, [a,b]
                // add [b,c] gives [a,b,c]. Removing [b] from [a,b] gives [a]. Setting copies
                // items, so the modifier's array is never returned itself.
                case 0: return value.Concat(items.Except(value)).ToArray();
                case 1: return value.Except(items).ToArray();
                default: return items.ToArray();
            }
        }
    }
}
