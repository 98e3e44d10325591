/*
 * Serializable mirrors of the UI skin references for persistent animations, skin animations and
 * sounds. Each one has a constructor that copies from the UI object and a toRef method that builds
 * a new UI object. Color modify entries are converted one by one in both directions. A null array
 * stays null when stored but comes back as an empty list, so a round trip turns null into empty.
 * Skin animation references can also be ordered: first by key, then by event reference, with a
 * missing event reference placed after a present one.
 */
using Game.Animations;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    [Serializable]
    [MessagePackObject]
    public class SerializablePersistentAnimationRef
    {
        [Key(0)]
        public DefineReference animRef;
        [Key(1)]
        public SerializableColorModifyData[] colorModifies;

        public SerializablePersistentAnimationRef()
        {

        }
        public SerializablePersistentAnimationRef(UI.PersistentAnimationRef animRef)
        {
            this.animRef = animRef.animRef;
            // The null-conditional leaves colorModifies null when the source has none.
            this.colorModifies = animRef.colorModifies?.Select(d => new SerializableColorModifyData(d)).ToArray();
        }
        public UI.PersistentAnimationRef toRef()
        {
            // A null array comes back as an empty list, never as null.
            return new UI.PersistentAnimationRef(animRef) { colorModifies = colorModifies?.Select(d => d.deserialize()).ToList() ?? new List<ColorModifyData>(), };
        }
    }
    [Serializable]
    [MessagePackObject]
    public class SerializableSkinAnimationRef : IComparable<SerializableSkinAnimationRef>
    {
        [Key(0)]
        public int sourcePosition;
        [Key(1)]
        public int targetPosition;
        [Key(2)]
        public string sourcePositionVarName;
        [Key(3)]
        public string targetPositionVarName;
        [Key(4)]
        public string key;
        [Key(5)]
        public DefineReference animRef;
        [Key(6)]
        public EventReference eventReference;
        [Key(7)]
        public SerializableColorModifyData[] colorModifies;
        [Key(8)]
        public float blockSameTime;
        public SerializableSkinAnimationRef()
        {

        }
        public SerializableSkinAnimationRef(UI.SkinAnimationRef animRef)
        {
            this.key = animRef.key;
            this.animRef = animRef.animRef;
            this.sourcePosition = animRef.sourcePosition;
            this.targetPosition = animRef.targetPosition;
            this.sourcePositionVarName = animRef.sourcePositionVarName;
            this.targetPositionVarName = animRef.targetPositionVarName;
            this.colorModifies = animRef.colorModifies?.Select(d => new SerializableColorModifyData(d)).ToArray();
            // When the source has no event reference, the field keeps its default null.
            if (animRef.eventReference != null)
                this.eventReference = animRef.eventReference;
            this.blockSameTime = animRef.blockSameTime;
        }
        public UI.SkinAnimationRef toRef()
        {
            var animRef = new UI.SkinAnimationRef(key, this.animRef) { sourcePosition = sourcePosition, targetPosition = targetPosition, sourcePositionVarName = sourcePositionVarName, targetPositionVarName = targetPositionVarName, colorModifies = colorModifies?.Select(d => d.deserialize()).ToList() ?? new List<ColorModifyData>(), eventReference = eventReference, };
            animRef.blockSameTime = this.blockSameTime;
            return animRef;
        }

        /// <summary>
        /// A null other sorts after this one. Keys are compared with string.CompareTo, so a null
        /// key on this instance throws. With equal keys a null event reference sorts last: keys "a"
        /// and "a", with this eventReference null and the other set, gives 1. When both event
        /// references are null the result is 0.
        /// </summary>
        public int CompareTo(SerializableSkinAnimationRef other)
        {
            if (other == null)
                return -1;
            var c = key.CompareTo(other.key);
            if (c != 0)
                return c;
            if (eventReference == null)
                return other.eventReference == null ? 0 : 1;
            if (other.eventReference == null)
                return -1;
            return eventReference.CompareTo(other.eventReference);
        }
        /// <summary>
        /// Same ordering as the overload above, but the comparer goes only to
        /// EventReference.CompareTo; the keys are still compared with string.CompareTo.
        /// </summary>
        public int CompareTo(SerializableSkinAnimationRef other, StringComparer comparer)
        {
            if (other == null)
                return -1;
            var c = key.CompareTo(other.key);
            if (c != 0)
                return c;
            if (eventReference == null)
                return other.eventReference == null ? 0 : 1;
            if (other.eventReference == null)
                return -1;
            return eventReference.CompareTo(other.eventReference, comparer);
        }
    }
    [Serializable]
    [MessagePackObject]
    public class SerializableSkinSoundRef
    {
        [Key(0)]
        public string name;
        [Key(1)]
        public string path;

        public SerializableSkinSoundRef()
        {

        }
        public SerializableSkinSoundRef(UI.SkinSoundRef soundRef)
        {
            name = soundRef.name;
            path = soundRef.path;
        }
        public UI.SkinSoundRef toRef()
        {
            return new UI.SkinSoundRef(this.name, this.path);
        }
    }
}
