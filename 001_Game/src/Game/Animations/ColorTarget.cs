/*
 * Describes one color target by a path, a kind, a particle sub-kind and an index, with value
 * equality so matching descriptions compare and hash alike. The factory methods set only the
 * fields their kind uses and leave the rest at defaults.
 */
using System;
using UnityEngine;

namespace Game.Animations
{
    [Serializable]
    public class ColorTarget
    {
        public override bool Equals(object obj)
        {
            // Equal only when all four fields match; any other object falls back to reference
            // equality.
            if (obj is ColorTarget o)
                return path == o.path && type == o.type && particleType == o.particleType && index == o.index;
            else
                return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Folds the same four fields with multiplier 31, keeping hashes consistent with
            // Equals.
            return ((path.GetHashCode() * 31 + type.GetHashCode()) * 31 + particleType.GetHashCode()) * 31 + index.GetHashCode();
        }
        public static bool operator ==(ColorTarget lhs, ColorTarget rhs)
        {
            // Uses "is null" rather than == so the check does not call this operator again.
            return (lhs is null) ? (rhs is null) : lhs.Equals(rhs);
        }
        public static bool operator !=(ColorTarget lhs, ColorTarget rhs)
        {
            return !(lhs == rhs);
        }

        public string path;
        public ColorTargetType type;
        public ParticleColorTarget particleType;
        public int index;

        /// <summary>
        /// particleType and index stay at defaults, so two FromMesh targets with the same path are
        /// equal.
        /// </summary>
        public static ColorTarget FromMesh(string path)
        {
            return new ColorTarget { path = path, type=ColorTargetType.Renderer };
        }
        public static ColorTarget FromMeshAnimator(string path, int index)
        {
            return new ColorTarget { path = path, type = ColorTargetType.MeshAnimator, index=index };
        }
        public static ColorTarget FromLight(string path)
        {
            return new ColorTarget { path = path, type = ColorTargetType.Light };
        }
        public static ColorTarget FromParticle(string path, ParticleColorTarget particleType, int index)
        {
            return new ColorTarget { path = path, type = ColorTargetType.ParticleSystem, particleType = particleType,index=index };
        }
    }
}
