using System.Collections.Generic;
using System.Linq;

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
        /// True when nextGroup may start while this group is still playing: every animation of the
        /// group lets it.
        /// </summary>
        public bool continueNextGroup(AnimationGroup nextGroup)
        {
            return this.All(anim => anim.continueNextGroup(nextGroup));
        }

        /// <summary>
        /// Advances the animations of the group, each unless an earlier one of the group blocks it,
        /// and removes the finished ones.
        /// </summary>
        public void update(BattleTableManager table, float deltaTime)
        {
            foreach (TableAnimation anim in ToArray())
            {
                int index = IndexOf(anim);
                if (index < 0)
                    continue;
                bool blocked = false;
                for (int i = 0; i < index && !blocked; i++)
                    blocked = this[i].blockAnimInGroup(anim);
                if (blocked)
                    continue;
                if (anim.update(table, deltaTime))
                    Remove(anim);
            }
        }
    }
}
