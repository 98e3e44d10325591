/*
 * After the base post-event handling, ends the local turn on the table when the ending turn
 * belongs to the local player.
 */
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;

namespace Game.BattleTable
{
    class TurnEndAnimation : EventAnimation<TurnEndEventDefine>
    {
        public override void postEvent(BattleTableManager table)
        {
            base.postEvent(table);

            if (eventArg.getVar<Player>("玩家") == table.player)
            {
                table.endLocalTurn();
            }
        }
    }
}
