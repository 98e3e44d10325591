using System;
using System.Collections.Generic;

namespace Game.BattleTable
{
    /// <summary>
    /// Animations that play together. The manager keeps the groups in order and removes a group
    /// once it is empty.
    /// </summary>
    public class AnimationGroup : List<TableAnimation>
    {
        public void addToGroup(TableAnimation anim)
        {
            Add(anim);
            anim.group = this;
        }

        /// <summary>
        /// True when nextGroup may start while this group is still playing.
        /// </summary>
        public bool continueNextGroup(AnimationGroup nextGroup)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Advances the animations of the group and removes the finished ones.
        /// </summary>
        public void update(BattleTableManager table, float deltaTime)
        {
            throw new NotImplementedException();
        }
    }
}
