/*
 * Ends the mulligan phase when the initial replace event plays: it hides the start dialog and
 * completes the mulligan, without waiting a frame.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class InitReplaceAnimation : EventAnimation<InitReplaceEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            table.ui.StartDialog.setActive(false);
            table.completeMulligan(); //当第一次换牌动画播放才显示真正的手牌
            yield break;
        }
    }
}
