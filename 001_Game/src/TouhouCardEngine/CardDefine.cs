using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 卡牌定义：ID、类型、属性和效果。cardPoolId是它所在卡池的ID。
    /// </summary>
    public class CardDefine
    {
        public CardDefine()
        {
        }
        public CardDefine(int id, string type)
        {
            this.id = id;
            this.type = type;
        }
        public CardDefine(int id, string type, Dictionary<string, object> props, IEnumerable<Effect> effects) : this(id, type)
        {
            if (props != null)
                _props = new Dictionary<string, object>(props);
            if (effects != null)
                _effects = effects.ToList();
        }

        #region 属性
        /// <summary>
        /// The property's value, or null when the define does not have it.
        /// </summary>
        public object this[string name] => _props.TryGetValue(name, out var value) ? value : null;
        public T getProp<T>(string name)
        {
            return _props.TryGetValue(name, out var value) && value is T t ? t : default;
        }
        public void setProp<T>(string name, T value)
        {
            _props[name] = value;
        }
        public bool hasProp(string name)
        {
            return _props.ContainsKey(name);
        }
        public bool removeProp(string name)
        {
            return _props.Remove(name);
        }
        public string[] getPropNames()
        {
            return _props.Keys.ToArray();
        }
        private Dictionary<string, object> _props = new Dictionary<string, object>();
        #endregion

        #region 效果
        public Effect[] getEffects()
        {
            return _effects.ToArray();
        }
        public GeneratedEffect[] getGeneratedEffects()
        {
            return _effects.OfType<GeneratedEffect>().ToArray();
        }
        public void setEffects(IEnumerable<Effect> effects)
        {
            _effects = effects?.ToList() ?? new List<Effect>();
        }
        /// <summary>
        /// The active effects that choose targets, as they apply when source uses this define.
        /// </summary>
        public Effect[] getFullTargetActiveEffects(CardEngine game, Card source)
        {
            return _effects.Where(e => e is GeneratedActiveEffect active && active.targetCheckers?.Count > 0 &&
                EffectHelper.getAvaliableTargets(e, game, source, null, new Card[0]).Length > 0).ToArray();
        }
        /// <summary>
        /// The cards that source, using this define, can still target besides selectedCards.
        /// </summary>
        public Card[] getAvaliableTargets(CardEngine game, Card source, Card[] selectedCards)
        {
            return _effects.SelectMany(e => EffectHelper.getAvaliableTargets(e, game, source, null, selectedCards)).Distinct().ToArray();
        }
        private List<Effect> _effects = new List<Effect>();
        #endregion

        /// <summary>
        /// A copy whose properties and effects (with their graphs) can be changed without changing
        /// this define.
        /// </summary>
        public CardDefine Clone()
        {
            return new CardDefine(id, type, _props, _effects.Select(e => e is GeneratedEffect g ? g.clone() : e)) { cardPoolId = cardPoolId };
        }
        /// <summary>
        /// Replaces every reference value in the properties and the effects' graphs that matches
        /// with what replace returns for it.
        /// </summary>
        public void ReplaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            foreach (var name in _props.Keys.ToArray())
                _props[name] = ReferenceHelper.replaceValue(_props[name], match, replace);
            foreach (var effect in _effects)
                (effect as GeneratedEffect)?.replaceReference(match, replace);
        }
        public DefineReference getDefineRef()
        {
            return new DefineReference(cardPoolId, id);
        }
        /// <summary>
        /// Only an editable define (a clone made during the game) may have its properties set by
        /// effects.
        /// </summary>
        public bool isEditable()
        {
            return getProp<bool>(CardDefineHelper.PROP_EDITABLE);
        }
        public override string ToString() => $"CardDefine{{{cardPoolId},{id}}}";
        public long cardPoolId { get; set; }
        public int id { get; set; }
        public string type { get; set; }
    }
}
