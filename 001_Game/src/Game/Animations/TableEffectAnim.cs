using System.Collections;
using Game.BattleTable;

namespace Game.Animations
{
    /// <summary>
    /// Table animation that plays a TableEffect of define, from the card sourceCardId to the card
    /// targetCardId (-1 for none), or over area, until the effect has finished or, when persistent,
    /// has played its duration.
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

        protected override IEnumerator play(BattleTableManager table)
        {
            return update(table);
        }

        public virtual IEnumerator update(BattleTableManager table)
        {
            var info = new VisualEffectInfo();
            if (define.type == AnimationType.Area)
            {
                info.srcTransform = table.getAreaTransform(area);
            }
            else
            {
                if (sourceCardId >= 0)
                    info.srcTransform = table.getCardTransform(sourceCardId);
                if (targetCardId >= 0)
                    info.destTransform = table.getCardTransform(targetCardId);
            }
            TableEffect effect = table.createEffect(define, info);
            if (!effect)
                yield break;
            onEffectCreated(effect);
            while (effect && !effect.isFinished() && effect.state != EffectState.Dormant)
            {
                effect.update(_deltaTime);
                yield return null;
            }
            table.removeEffect(effect);
        }

        /// <summary>
        /// Called when the effect has been made, before it plays.
        /// </summary>
        protected virtual void onEffectCreated(TableEffect effect)
        {
        }
    }
}
