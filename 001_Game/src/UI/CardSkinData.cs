/*
 * Holds one skin of a card definition: localization keys for its name, subname, description and
 * image, plus lists of sound and animation references that callers look up by name or key. The
 * copy constructor and Clone give a copy whose reference lists are new lists built from each
 * entry's Clone, so adding to or removing from the copy's lists leaves the source's lists as they
 * were. getSoundNamesByType gives the sound names a card type supports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;

namespace UI
{
    /// <summary>
    /// 卡牌的一套皮肤：名字、副名、描述与图片的本地化键，音效和特效引用
    /// </summary>
    public class CardSkinData : ISkin, ICloneable
    {
        /// <summary>
        /// 卡牌定义的id
        /// </summary>
        public int id;
        public int skinId { get; set; }
        public string skinName;
        public string nameKey;
        public string subnameKey;
        public string descKey;
        public string imagePathKey;

        /// <summary>
        /// 仆从牌的音效：入场、攻击、死亡
        /// </summary>
        public static readonly string[] servantCardSkinSoundNames = { "OnEnter", "OnAttack", "OnDeath" };

        private List<SkinSoundRef> _soundRefs = new List<SkinSoundRef>();
        private List<SkinAnimationRef> _animRefs = new List<SkinAnimationRef>();

        public CardSkinData()
        {
        }

        /// <summary>
        /// 复制另一套皮肤，音效和特效引用也被复制
        /// </summary>
        public CardSkinData(CardSkinData other)
        {
            id = other.id;
            skinId = other.skinId;
            skinName = other.skinName;
            nameKey = other.nameKey;
            subnameKey = other.subnameKey;
            descKey = other.descKey;
            imagePathKey = other.imagePathKey;
            // ToList makes new lists, so adding or removing references on either object after the
            // copy does not change the other's lists.
            _soundRefs = other._soundRefs.Select(s => s.Clone()).ToList();
            _animRefs = other._animRefs.Select(a => a.Clone()).ToList();
        }

        /// <summary>
        /// 这种卡牌可以设置的音效的名字
        /// </summary>
        public static string[] getSoundNamesByType(string cardType)
        {
            // Card types are matched by exact, case-sensitive string. Spell and Skill share the
            // single OnUse sound, and any other type, null included, falls to default and gets an
            // empty array.
            switch (cardType)
            {
                case "Servant":
                    return servantCardSkinSoundNames;
                case "Spell":
                case "Skill":
                    return new[] { "OnUse" };
                case "Item":
                    return new[] { "OnEquip" };
                default:
                    return Array.Empty<string>();
            }
        }

        public SkinSoundRef[] getAllSoundRefs()
        {
            // Returns a new array, so callers cannot add or remove references through it.
            return _soundRefs.ToArray();
        }

        /// <summary>
        /// 没有这个名字的音效时返回null
        /// </summary>
        public SkinSoundRef getSoundRef(string name)
        {
            // When two references share a name, the one added first is returned.
            return _soundRefs.FirstOrDefault(s => s.name == name);
        }

        public void addSoundRef(SkinSoundRef soundRef)
        {
            // Nothing checks for an existing name, so duplicates can be added; getSoundRef then
            // keeps returning the earlier one.
            _soundRefs.Add(soundRef);
        }

        public SkinAnimationRef[] getAllAnimRefs()
        {
            return _animRefs.ToArray();
        }

        /// <summary>
        /// 没有这个键的特效时返回null
        /// </summary>
        public SkinAnimationRef getAnimRef(string key)
        {
            return _animRefs.FirstOrDefault(a => a.key == key);
        }

        public void addAnimRef(SkinAnimationRef animRef)
        {
            _animRefs.Add(animRef);
        }

        /// <returns>移除的数量</returns>
        public int removeAnimRef(string key)
        {
            // Removes every reference with this key, so duplicates added through addAnimRef all go
            // at once. Gives 0 when none match.
            return _animRefs.RemoveAll(a => a.key == key);
        }

        public CardSkinData Clone()
        {
            return new CardSkinData(this);
        }

        /// <summary>
        /// The explicit interface member forwards to the typed Clone, so both give the same kind of
        /// copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
