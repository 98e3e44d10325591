/*
 * Holds the shared color data for table animations: a serializable group that gives one color to a
 * set of color targets, and a cloneable RGB record tied to an animation reference and a target
 * index. AreaEffect is the area-type table effect. On each animation update it moves itself onto
 * its source transform.
 */
using Game.BattleTable;
using System;
using TouhouCardEngine;
using UnityEngine;

namespace Game.Animations
{
    [Serializable]
    public struct ColorTargetGroup
    {
        public ColorTarget[] targets;
        public Color color;

        public ColorTargetGroup(ColorTarget[] target, Color color)
        {
            targets = target;
            this.color = color;
        }
    }

    public class ColorModifyData : ICloneable
    {
        public DefineReference animationRef;
        public int targetIndex;
        public float r;
        public float g;
        public float b;

        public Color getColor()
        {
            // Alpha is always 1 here, so only r, g and b carry data.
            return new Color(r, g, b, 1);
        }

        public ColorModifyData Clone()
        {
            return new ColorModifyData
            {
                animationRef = animationRef?.Clone(),
                targetIndex = targetIndex,
                r = r,
                g = g,
                b = b
            };
        }

        object ICloneable.Clone() => Clone();
    }

    public class AreaEffect : TableEffect
    {
        protected override void updateAnim(float deltaTime)
        {
            // With no source transform, the effect stays where it is.
            if (sourceTransform)
            {
                transform.position = sourceTransform.position;
            }
        }
    }

}
