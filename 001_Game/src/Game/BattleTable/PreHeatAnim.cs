/*
 * Updates the preheat mark of a charged card in hand. It plays the charged sound only when the
 * value rises from zero or below to above zero, and turns preheat on when the new value is
 * positive. Cards not in hand are ignored.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class PreHeatAnim : EventAnimation<BeChargedEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            int id = eventArg.getVar<Card>("卡牌").id;
            var srcValue = eventArg.getVar<int>("原值");
            var dstValue = eventArg.getVar<int>("值");
            if (table.tryGetHand(id, out var handUI))
            {
                if (srcValue <= 0 && dstValue > 0)
                    table.sounds.PlaySE("BeCharged");
                handUI.card.setPreheat(dstValue > 0);
            }
            yield break;
        }
    }
}
