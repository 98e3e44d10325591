/*
 * Holds one skin of a buff: its buff id, skin id, localization keys, a persistent animation ref
 * and a list of keyed animation refs. The copy constructor, and Clone through it, build a skin
 * whose refs are each cloned into a new list. Adding or removing refs on one skin then leaves the
 * other unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;

namespace UI
{
    /// <summary>
    /// 增益的一套皮肤：名字、描述与图片的本地化键，持续特效和特效引用
    /// </summary>
    public class BuffSkin : ISkin, ICloneable
    {
        /// <summary>
        /// 增益定义的id
        /// </summary>
        public int buffId;
        public int skinId { get; set; }
        public string nameKey;
        public string descKey;
        public string imagePathKey;
        public PersistentAnimationRef persistentAnimRef;

        /// <summary>
        /// Keys are not checked for duplicates: getAnimRef returns the first match and
        /// removeAnimRef removes every match.
        /// </summary>
        private List<SkinAnimationRef> _animRefs = new List<SkinAnimationRef>();

        public BuffSkin()
        {
        }

        /// <summary>
        /// 复制另一套皮肤，特效引用也被复制
        /// </summary>
        public BuffSkin(BuffSkin other)
        {
            buffId = other.buffId;
            skinId = other.skinId;
            nameKey = other.nameKey;
            descKey = other.descKey;
            imagePathKey = other.imagePathKey;
            // A null persistent ref stays null instead of throwing.
            persistentAnimRef = other.persistentAnimRef?.Clone();
            _animRefs = other._animRefs.Select(a => a.Clone()).ToList();
        }

        public SkinAnimationRef[] getAllAnimRefs()
        {
            // Returns a new array, so changing it does not change the skin's list.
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
            return _animRefs.RemoveAll(a => a.key == key);
        }

        public BuffSkin Clone()
        {
            return new BuffSkin(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
