/*
 * On a game end event, tells the table whether the local player is among the winners, without
 * waiting a frame.
 */
using System;
using System.Collections;
using System.Linq;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    public class GameEndAnimation : EventAnimation<GameEndEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            Player[] winner = eventArg.getVar<Player[]>("获胜玩家");
            // An empty winner array gives a loss result for the local player.
            table.showGameResult(winner.Contains(table.player));
            yield break;
        }
    }
}
