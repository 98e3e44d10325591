/*
 * Copies a ColorModifyData's animation reference, target index and r, g, b floats field for field
 * in both directions. deserialize builds a new ColorModifyData on each call.
 */
using System;
using Game.Animations;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 特效颜色修改的可序列化形式。Keys 0 to 4 fix the stored layout.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableColorModifyData
    {
        [Key(0)]
        public DefineReference animationRef;
        [Key(1)]
        public int targetIndex;
        [Key(2)]
        public float r;
        [Key(3)]
        public float g;
        [Key(4)]
        public float b;

        public SerializableColorModifyData()
        {
        }

        public SerializableColorModifyData(ColorModifyData data)
        {
            animationRef = data.animationRef;
            targetIndex = data.targetIndex;
            r = data.r;
            g = data.g;
            b = data.b;
        }

        /// <summary>
        /// No range is checked, so r, g and b come back exactly as they were stored.
        /// </summary>
        public ColorModifyData deserialize()
        {
            return new ColorModifyData()
            {
                animationRef = animationRef,
                targetIndex = targetIndex,
                r = r,
                g = g,
                b = b,
            };
        }
    }
}
