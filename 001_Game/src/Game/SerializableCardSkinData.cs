/*
 * Converts a CardSkinData to a MessagePack-keyed form and back. Name, subname, description and
 * image path hold the skin's localization keys. Sound and animation references are copied one by
 * one through their own serializable types and re-added with addSoundRef and addAnimRef.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using UI;

namespace Game
{
    /// <summary>
    /// 卡牌皮肤的可序列化形式。Key 2 is kept for the language older files carry.
    /// </summary>
    [Serializable]
    [MessagePackObject(false)]
    public class SerializableCardSkinData
    {
        [Key(0)]
        public int _id;
        [Key(1)]
        public int _skinId;
        [Key(2)]
        [Obsolete]
        public string _language;
        [Key(3)]
        public string _skinName;
        [Key(4)]
        public string _name;
        [Key(5)]
        public string _subname;
        [Key(6)]
        public string _desc;
        [Key(7)]
        public string _imagePath;
        [Key(8)]
        public List<SerializableSkinSoundRef> _soundRefs = new List<SerializableSkinSoundRef>();
        [Key(9)]
        public List<SerializableSkinAnimationRef> _animationRefs = new List<SerializableSkinAnimationRef>();

        public SerializableCardSkinData()
        {
        }

        public SerializableCardSkinData(CardSkinData skin)
        {
            _id = skin.id;
            _skinId = skin.skinId;
            _skinName = skin.skinName;
            _name = skin.nameKey;
            _subname = skin.subnameKey;
            _desc = skin.descKey;
            _imagePath = skin.imagePathKey;
            // Appends to the empty lists made by the field initializers, so the result holds
            // exactly the skin's references in the order the getters return them.
            foreach (var soundRef in skin.getAllSoundRefs())
            {
                _soundRefs.Add(new SerializableSkinSoundRef(soundRef));
            }
            foreach (var animRef in skin.getAllAnimRefs())
            {
                _animationRefs.Add(new SerializableSkinAnimationRef(animRef));
            }
        }

        /// <summary>
        /// Builds a new CardSkinData on each call. A null reference list from loaded data leaves
        /// the skin with no references of that kind.
        /// </summary>
        public CardSkinData toSkin()
        {
            var skin = new CardSkinData()
            {
                id = _id,
                skinId = _skinId,
                skinName = _skinName,
                nameKey = _name,
                subnameKey = _subname,
                descKey = _desc,
                imagePathKey = _imagePath,
            };
            // Loaded data may hold null lists.
            if (_soundRefs != null)
            {
                // References are re-added in stored order through the skin's own add methods
                // rather than by setting a list.
                foreach (var soundRef in _soundRefs)
                {
                    skin.addSoundRef(soundRef.toRef());
                }
            }
            if (_animationRefs != null)
            {
                foreach (var animRef in _animationRefs)
                {
                    skin.addAnimRef(animRef.toRef());
                }
            }
            return skin;
        }
    }
}
