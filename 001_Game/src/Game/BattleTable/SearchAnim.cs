/*
 * Shows the opponent's searched card; the local player's own search plays nothing. After waiting
 * for the event to complete, a face-up copy of the selected card is shown and destroyed, but only
 * when the event marks it as shown openly.
 */
using System.Collections;
using System.Collections.Generic;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouHeartstone;
using UI;

namespace Game.BattleTable
{
    public class SearchAnim : EventAnimation<SelectCardEventDefine>
    {
        /// <summary>
        /// Holds the helper's running animation between frames of the show loop.
        /// </summary>
        private AnimAnim _anim;
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            if (eventArg.getVar<Player>("玩家") == table.player)
                yield break;

            //等待播放器查询可见牌完成
            yield return pauseWhileNotCompleted();
            stopWhenCanceled(table);

            var searchedSnap = table.getEventCardSnapshot(eventArg, "所选卡牌");
            TableCard searchedUI = null;
            if (eventArg.getVar<bool>("明牌"))
            {
                var position = table.WorldToTablePosition(table.table.LeftDisplayTransform.position);
                searchedUI = table.createInvokeCard(searchedSnap, position);
                searchedUI.setFaceup(true, true);
            }

            if (searchedUI != null)
            {
                while (!SimpleAnimHelper.update(table, ref _anim, searchedUI.onShowAnim, searchedUI.animator, _deltaTime))
                    yield return null;
                searchedUI.destroy();
            }
        }
    }
}
