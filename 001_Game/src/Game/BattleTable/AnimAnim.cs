using System.Collections;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Plays the animator state animName and finishes when the state has played to its end, or at
    /// once when the animator has no such state.
    /// </summary>
    public class AnimAnim : TableAnimation
    {
        private Animator _animator;
        private string _animName;

        public AnimAnim(Animator animator, string animName)
        {
            _animator = animator;
            _animName = animName;
        }

        protected override IEnumerator play(BattleTableManager table)
        {
            if (!AnimHelper.hasAnim(_animator, _animName, out int layer))
                yield break;
            _animator.Play(_animName, layer, 0);
            do
            {
                yield return null;
            }
            while (_animator && _animator.isActiveAndEnabled && _animator.GetCurrentAnimatorStateInfo(layer).IsName(_animName)
                && _animator.GetCurrentAnimatorStateInfo(layer).normalizedTime < 1);
        }
    }
}
