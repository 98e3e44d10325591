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
            layerIndex = -1;
            if (!animator || string.IsNullOrEmpty(animName))
                return false;
            int hash = Animator.StringToHash(animName);
            for (int i = 0; i < animator.layerCount; i++)
            {
                if (animator.HasState(i, hash))
                {
                    layerIndex = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Advances every given animation that is not finished yet (null entries are skipped) and
        /// returns true while any of them is still playing.
        /// </summary>
        public static bool isAnyAnimUpdating(BattleTableManager table, float deltaTime, params TableAnimation[] anims)
        {
            bool updating = false;
            foreach (TableAnimation anim in anims)
            {
                if (anim != null && !anim.isFinished() && !anim.update(table, deltaTime))
                    updating = true;
            }
            return updating;
        }
    }

    public static class SimpleAnimHelper
    {
        /// <summary>
        /// Plays simpleAnim on animator through anim, made on the first call, and returns true once
        /// it has finished. Its before and after events are raised at the start and at the end.
        /// </summary>
        public static bool update(BattleTableManager table, ref AnimAnim anim, SimpleAnim simpleAnim, Animator animator, float deltaTime)
        {
            TableAnimation tableAnim = anim;
            bool finished = update(table, ref tableAnim, simpleAnim, animator, deltaTime);
            anim = (AnimAnim)tableAnim;
            return finished;
        }

        public static bool update(BattleTableManager table, ref TableAnimation anim, SimpleAnim simpleAnim, Animator animator, float deltaTime)
        {
            if (simpleAnim == null)
                return true;
            if (anim == null)
            {
                simpleAnim.invokeBeforeAnim();
                anim = new AnimAnim(animator, simpleAnim.animName);
            }
            else if (anim.isFinished())
            {
                return true;
            }
            if (!anim.update(table, deltaTime))
                return false;
            simpleAnim.invokeAfterAnim();
            return true;
        }
    }

    public static class AnimationHelper
    {
        /// <summary>
        /// True for animations that finish at once: those that only set the views to the event's
        /// result.
        /// </summary>
        public static bool isInstantAnimation(TableAnimation anim)
        {
            return anim is GemChangeAnimation || anim is MaxGemChangeAnimation || anim is PropChangeAnim
                || anim is RemoveBuffAnim || anim is PreHeatAnim || anim is ClearDeadAnchorAnimation;
        }
    }
}
