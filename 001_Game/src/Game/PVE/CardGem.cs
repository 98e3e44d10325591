/*
 * Holds a gem's id, card definition reference and tags, and converts it to and from a
 * MessagePack-serializable form. SerializableCardGem copies the three values field by field. toGem
 * rebuilds a CardGem through its constructor and then calls setTags, so the tags exist only after
 * that second call.
 */
using System;
using TouhouCardEngine;
using TouhouHeartstone;
using UnityEngine;
using MessagePack;

namespace Game.PVE {
    public class CardGem {
        int _id;
        DefineReference _cardRef;
        string[] _tags;

        public CardGem(int id, DefineReference def) {
            _id = id;
            _cardRef = def;
        }

        /// <summary>
        /// The constructor does not set tags, so tags returns null until this is called.
        /// </summary>
        public void setTags(string[] tags) {
            _tags = tags;
        }

        /// <summary>
        /// 宝石放置在卡片上的效果。
        /// </summary>
        public DefineReference cardRef => _cardRef;

        /// <summary>
        /// 宝石的标记。
        /// </summary>
        public string[] tags => _tags;

        /// <summary>
        /// 宝石的唯一ID。
        /// </summary>
        public int id => _id;
    }

    [Serializable]
    [MessagePackObject()]
    public class SerializableCardGem {

        [Key(0)]
        public int _id;
        [Key(1)]
        public DefineReference _cardRef;
        [Key(2)]
        public string[] _tags;

        public SerializableCardGem() {
        }

        public SerializableCardGem(CardGem gem) {
            _id = gem.id;
            _cardRef = gem.cardRef;
            // The tags array is assigned by reference, so the serialized object and the gem share
            // one array.
            _tags = gem.tags;
        }

        public CardGem toGem() {
            var gem = new CardGem(_id, _cardRef);
            gem.setTags(_tags);
            return gem;
        }
    }
}
