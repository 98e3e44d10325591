using System;
using System.Collections;
using Game.BattleTable;

namespace Game.Animations
{
    /// <summary>
    /// Table animation that plays a TableEffect of define, from the card sourceCardId to the card
    /// targetCardId (-1 for none), or over area.
    /// </summary>
    public class TableEffectAnim : TableAnimation
    {
        public TableEffectAnim(AnimationDefine define, int sourceCardId, int targetCardId)
        {
            this.define = define;
            this.sourceCardId = sourceCardId;
            this.targetCardId = targetCardId;
        }

        public AnimationDefine define { get; protected set; }

        public int sourceCardId { get; protected set; }

        public int targetCardId { get; protected set; }

        public TableArea area { get; protected set; }

        public virtual IEnumerator update(BattleTableManager table)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Called when the effect has been made, before it plays.
        /// </summary>
        protected virtual void onEffectCreated(TableEffect effect)
        {
        }
    }
}
