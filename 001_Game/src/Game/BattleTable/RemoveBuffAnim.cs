/*
 * Ends the visual effect of a removed buff. The card is refreshed from the event's snapshot, and
 * if the table holds an effect for that card id and buff instance id, it is ended, all within a
 * single step.
 */
using System.Collections;
using System.Collections.Generic;
using Game.BattleTable.TokenAnim;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class RemoveBuffAnim : EventAnimation<RemoveBuffEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var cardSnapshot = table.getEventCardSnapshot(eventArg, "卡牌");
            var buff = eventArg.getVar<Buff>("增益");

            table.updateCardBySnapshot(cardSnapshot);

            if(table.tryGetCardBuffEffect(cardSnapshot.id, buff.instanceID, out var eff))
                eff.end();
            yield break;
        }

        public override bool continueNextGroup(AnimationGroup nextGroup) => true;
    }
}
