/*
 * Holds a MessagePack- and Unity-serializable copy of an animation definition. The constructor
 * snapshots an AnimationDefine's fields and properties, and toAnimDefine rebuilds a
 * GeneratedAnimationDefine from them. Property values pass through ObjectProxy.TryProxy on the way
 * in and ObjectProxy.TryConvertBack on the way out, so the two directions must stay paired.
 */
using System;
using System.Collections.Generic;
using Game.Animations;
using MessagePack;
using TouhouCardEngine;
using UI;

namespace Game
{
    [Serializable]
    [MessagePackObject(false)]
    public class SerializableAnimationDefine
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public string name;
        [Key(2)]
        public float duration;
        [Key(3)]
        public float blockTime;
        /// <summary>
        /// Stores the AnimationType enum as its int value, so renumbering the enum changes how
        /// stored data reads back.
        /// </summary>
        [Key(4)]
        public int type;
        [Key(5)]
        public Dictionary<string, object> propDict = new Dictionary<string, object>();

        public SerializableAnimationDefine()
        {
        }

        public SerializableAnimationDefine(AnimationDefine animDef)
        {
            id = animDef.id;
            name = animDef.name;
            duration = animDef.duration;
            blockTime = animDef.blockTime;
            type = (int)animDef.type;

            // Dictionary.Add throws if getPropNames yields the same name twice.
            foreach (var propName in animDef.getPropNames())
            {
                var prop = animDef.getProp<object>(propName);
                propDict.Add(propName, ObjectProxy.TryProxy(prop));
            }
        }

        public GeneratedAnimationDefine toAnimDefine()
        {
            var animDef = new GeneratedAnimationDefine(id, name);
            animDef.duration = duration;
            animDef.blockTime = blockTime;
            animDef.type = (AnimationType)type;

            foreach (var pair in propDict)
            {
                var prop = pair.Value;
                animDef.setProp<object>(pair.Key, ObjectProxy.TryConvertBack(prop));
            }

            return animDef;
        }
    }
}
