/*
 * Applies a maximum gem change event to the gem display of the side it concerns, self or enemy,
 * updating the maximum at once and finishing in the same frame.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class MaxGemChangeAnimation : EventAnimation<SetMaxGemEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var player = eventArg.getVar<Player>("玩家");
            var value = eventArg.getVar<int>("值");
            // Any player other than table.player is routed to the enemy display.
            GemUI ui = (player == table.player) ? table.table.SelfGem : table.table.EnemyGem;
            ui.setMaxGem(value);
            yield break;
        }
    }
}
