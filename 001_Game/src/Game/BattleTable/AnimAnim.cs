using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Plays the animator state animName and finishes when the state has played to its end.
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
    }
}
