using System;
using UI;
using UnityEngine;

namespace Game.BattleTable
{
    public static class AnimHelper
    {
        /// <summary>
        /// True when animator has a state named animName; layerIndex is the layer holding it.
        /// </summary>
        public static bool hasAnim(Animator animator, string animName, out int layerIndex)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Advances every given animation that is not finished yet (null entries are skipped) and
        /// returns true while any of them is still playing.
        /// </summary>
        public static bool isAnyAnimUpdating(BattleTableManager table, float deltaTime, params TableAnimation[] anims)
        {
            throw new NotImplementedException();
        }
    }

    public static class SimpleAnimHelper
    {
        /// <summary>
        /// Plays simpleAnim on animator through anim, made on the first call, and returns true once
        /// it has finished.
        /// </summary>
        public static bool update(BattleTableManager table, ref AnimAnim anim, SimpleAnim simpleAnim, Animator animator, float deltaTime)
        {
            throw new NotImplementedException();
        }

        public static bool update(BattleTableManager table, ref TableAnimation anim, SimpleAnim simpleAnim, Animator animator, float deltaTime)
        {
            throw new NotImplementedException();
        }
    }

    public static class AnimationHelper
    {
        /// <summary>
        /// True for animations that finish at once.
        /// </summary>
        public static bool isInstantAnimation(TableAnimation anim)
        {
            throw new NotImplementedException();
        }
    }
}
