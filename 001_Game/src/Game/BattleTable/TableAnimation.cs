using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.BattleTable
{
    /// <summary>
    /// One animation of the battle table. The manager plays it inside an AnimationGroup; animations
    /// nested under this one by later events are kept in insertedAnims. Enumerating it yields the
    /// animation itself, then every animation nested in it, depth first.
    /// </summary>
    public abstract class TableAnimation : IEnumerable<TableAnimation>
    {
        /// <summary>
        /// Seconds this animation has played.
        /// </summary>
        protected float _time;

        /// <summary>
        /// Seconds since the previous update of this animation.
        /// </summary>
        protected float _deltaTime;

        /// <summary>
        /// The group this animation plays in; set by AnimationGroup.addToGroup.
        /// </summary>
        public AnimationGroup group { get; set; }

        /// <summary>
        /// Groups of animations of child events, played as part of this one.
        /// </summary>
        public List<AnimationGroup> insertedAnims { get; } = new List<AnimationGroup>();

        /// <summary>
        /// Advances the animation by deltaTime and returns true once it has finished.
        /// </summary>
        public virtual bool update(BattleTableManager table, float deltaTime)
        {
            throw new NotImplementedException();
        }

        public bool isStarted()
        {
            throw new NotImplementedException();
        }

        public bool isFinished()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Brings the animation to its end state at once.
        /// </summary>
        public void forceFinish(BattleTableManager table)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The animations from the start of following that play in the same group as this one.
        /// </summary>
        public virtual IEnumerable<TableAnimation> getGroupedAnimations(IEnumerable<TableAnimation> following)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True while other, a later animation of the same group, has to wait for this one.
        /// </summary>
        public virtual bool blockAnimInGroup(TableAnimation other)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True when nextGroup may play while this animation is still playing.
        /// </summary>
        public virtual bool continueNextGroup(AnimationGroup nextGroup)
        {
            throw new NotImplementedException();
        }

        public IEnumerator<TableAnimation> GetEnumerator()
        {
            yield return this;
            foreach (AnimationGroup insertedGroup in insertedAnims)
            {
                foreach (TableAnimation insertedAnim in insertedGroup)
                {
                    foreach (TableAnimation anim in insertedAnim)
                    {
                        yield return anim;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
