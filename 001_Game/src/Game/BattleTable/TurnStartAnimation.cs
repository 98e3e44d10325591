/*
 * Plays the start of a turn for two seconds. On the first frame it shows the turn tip, records the
 * turn's player as the current animation player, and starts the local turn if that player is the
 * local one. It also resets the item and secret displays. When the timer expires, the tip is
 * hidden.
 */
using System.Collections;
using BJSYGameCore;
using Game.BattleTable.TokenAnim;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using System.Linq;

namespace Game.BattleTable
{
    class TurnStartAnimation : EventAnimation<TurnStartEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var player = eventArg.getVar<Player>("玩家");

            Timer timer = new Timer() { duration = 2 };
            while (true)
            {
                // This block runs only once, because the timer stays started afterwards.
                if (!timer.isStarted)
                {
                    timer.start();
                    table.showTurnTipImage(player == table.player);

                    table.currentAnimPlayer = player;

                    if (player == table.player)
                        table.startLocalTurn();

                    updateCards(table);
                }

                if (timer.isExpired())
                    break;

                yield return null;
            }
            table.hideTurnTipImage();
        }

        /// <summary>
        /// 在回合开始时更新所有item和secret
        /// </summary>
        private void updateCards(BattleTableManager table)
        {
            // Each item and secret is set from its card's snapshot taken before this event, so
            // each one shows its state from before the turn start.
            foreach (var item in table.getAllItems())
                if (table.getCardByItem(item) is ICardData cardData)
                {
                    var before = table.game.getCardSnapshotBeforeEvent(cardData, eventArg);
                    table.setItem(item, before);
                }
            foreach (var item in table.getAllSecrets())
                if (table.getCardBySecret(item) is ICardData cardData)
                {
                    var before = table.game.getCardSnapshotBeforeEvent(cardData, eventArg);
                    table.setSecret(item, before);
                }
        }

        /// <summary>
        /// Only a next group containing a turn start or use animation falls back to the base
        /// decision; any other group continues at once.
        /// </summary>
        public override bool continueNextGroup(AnimationGroup nextGroup)
        {
            //如果动画中有回合动画等，下一个动画会是回合动画的更新动画中的一部分
            //必须等待回合动画结束才能继续下个动画，否则状态顺序会对不上
            if (!nextGroup.Any(a => a is TurnStartAnimation || a is UseAnimation))
                return true;
            return base.continueNextGroup(nextGroup);
        }
    }
}
