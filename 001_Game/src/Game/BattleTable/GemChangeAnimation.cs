/*
 * Applies a gem change event to the gem display of the side it concerns, self or enemy, setting
 * the shown value at once and finishing in the same frame.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class GemChangeAnimation : EventAnimation<SetGemEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var player = eventArg.getVar<Player>("玩家");
            var value = eventArg.getVar<int>("值");
            // Any player other than table.player is routed to the enemy display.
            GemUI ui = (player == table.player) ? table.table.SelfGem : table.table.EnemyGem;
            ui.setGem(value);
            yield break;
        }
    }
}
