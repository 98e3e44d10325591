/*
 * Serializable record linking an effect index and node id to an animation reference; the
 * constructor leaves sourcePosition and targetPosition at 0.
 */
using System;
using TouhouCardEngine;

namespace UI
{
    [Serializable]
    public class EffectNodeAnimationRef
    {
        public int effectIndex;
        public int nodeId;
        public int sourcePosition;
        public int targetPosition;
        public DefineReference animRef;
        public EffectNodeAnimationRef(int effectIndex, int nodeId, DefineReference animRef) {
            this.effectIndex = effectIndex;
            this.nodeId = nodeId;
            this.animRef = animRef;
        }
    }
}
