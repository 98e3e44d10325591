/*
 * Holds a buff define edited in a card pool as property modifiers, effects, exist limits and a
 * property dictionary, all filled after construction. ReplaceReference rewrites references in
 * place across all four collections. Clone builds a separate define by cloning each modifier and
 * effect, copying each limit field by field and copying the dictionary's entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 卡池中编辑出来的增益定义：属性修改器、效果、存在时限与自定义属性。
    /// </summary>
    public class GeneratedBuffDefine : BuffDefine
    {
        public GeneratedBuffDefine(long cardPoolId, int id, PropModifier[] propModifiers, IEnumerable<GeneratedEffect> effects) : base(cardPoolId, id)
        {
            // A null array or sequence leaves that list empty instead of failing.
            if (propModifiers != null)
                propModifierList.AddRange(propModifiers);
            if (effects != null)
                effectList.AddRange(effects);
        }
        /// <summary>
        /// Replaces every reference value in the modifiers and the effects' graphs that matches
        /// with what replace returns for it.
        /// </summary>
        public void ReplaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            foreach (var modifier in propModifierList)
                modifier.replaceReference(match, replace);
            foreach (var effect in effectList)
                effect.replaceReference(match, replace);
            // Keys are copied to an array first, because assigning to the dictionary while
            // enumerating its live key collection would invalidate the enumerator.
            foreach (var name in propDict.Keys.ToArray())
                propDict[name] = ReferenceHelper.replaceValue(propDict[name], match, replace);
        }
        public override BuffDefine Clone()
        {
            var clone = new GeneratedBuffDefine(cardPoolId, id, propModifierList.Select(m => m.clone()).ToArray(), effectList.Select(e => e.clone()));
            // Each limit is a new object, so changing the clone's limits leaves the original's
            // alone; only triggerTime and count are carried over.
            clone.existLimitList.AddRange(existLimitList.Select(l => new BuffExistLimitDefine { triggerTime = l.triggerTime, count = l.count }));
            foreach (var prop in propDict)
                clone.propDict[prop.Key] = prop.Value;
            return clone;
        }
        public List<PropModifier> propModifierList { get; } = new List<PropModifier>();
        public List<GeneratedEffect> effectList { get; } = new List<GeneratedEffect>();
        public List<BuffExistLimitDefine> existLimitList { get; } = new List<BuffExistLimitDefine>();
        /// <summary>
        /// 自定义属性：增益实例的属性的初始值。
        /// </summary>
        public Dictionary<string, object> propDict { get; } = new Dictionary<string, object>();
    }
}
