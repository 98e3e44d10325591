/*
 * Holds its place in the group for a fixed number of seconds.
 */
using System.Collections;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Does nothing for duration seconds.
    /// </summary>
    public class WaitAnim : TableAnimation
    {
        private float _duration;

        public WaitAnim(float duration)
        {
            _duration = duration;
        }

        protected override IEnumerator play(BattleTableManager table)
        {
            // TableAnimation.update reads this wait's seconds and counts them down on the
            // animation's clock.
            yield return new WaitForSeconds(_duration);
        }
    }
}
