/*
 * Holds a serializable snapshot of a buff's skin: the name, description and image keys, its
 * animation references and a persistent animation reference, converted to and from BuffSkin. The
 * constructor sorts the animation references, so the same skin always stores them in the same
 * order. Keys 1 and 6 hold obsolete fields. toSkin still reads key 6 when key 7 is absent.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using TouhouCardEngine;
using UI;
using UnityEngine;

namespace Game
{
    [Serializable]
    [MessagePackObject(false)]
    public class SerializableBuffSkin
    {
        [Key(0)]
        public int buffId;
        [Key(1)]
        [Obsolete]
        public string language;
        [Key(2)]
        public string name;
        [Key(3)]
        public string desc;
        [Key(4)]
        public string imagePath;
        [Key(5)]
        public List<SerializableSkinAnimationRef> _animationRefs = new List<SerializableSkinAnimationRef>();
        [Key(6)]
        [Obsolete]
        public DefineReference persistentAnimRef;
        [Key(7)]
        public SerializablePersistentAnimationRef persAnimRef;

        public SerializableBuffSkin()
        {
        }

        public SerializableBuffSkin(BuffSkin skin)
        {
            this.buffId = skin.buffId;
            this.name = skin.nameKey;
            this.desc = skin.descKey;
            this.imagePath = skin.imagePathKey;
            this.persAnimRef = skin.persistentAnimRef == null ? null : new SerializablePersistentAnimationRef(skin.persistentAnimRef);

            foreach (var animRef in skin.getAllAnimRefs())
            {
                this._animationRefs.Add(new SerializableSkinAnimationRef(animRef));
            }

            // Sorting makes the stored order independent of the order getAllAnimRefs returns.
            _animationRefs.Sort((a, b) => a.CompareTo(b, GBStringComparer.Default));
        }

        public BuffSkin toSkin()
        {
            // When persAnimRef is null, a new PersistentAnimationRef is always built from the
            // obsolete persistentAnimRef, so the resulting skin's reference is never null, even if
            // the source skin had none.
            var skin = new BuffSkin()
            {
                buffId = this.buffId,
                nameKey = this.name,
                descKey = this.desc,
                imagePathKey = this.imagePath,
                persistentAnimRef = this.persAnimRef == null ? new PersistentAnimationRef(this.persistentAnimRef) : this.persAnimRef.toRef()
            };

            // The list can be null after deserialization even though the field has an initializer.
            if (this._animationRefs != null)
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
