/*
 * Shows the UI for a request when it starts. An opening replace request shows the start dialog
 * only to listed local players. A discover request shows a dialog to the player being asked, while
 * the other side sees an opponent-waiting state.
 */
using System.Collections;
using System.Collections.Generic;
using BJSYGameCore;
using Game.Animations;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using System.Linq;

namespace Game.BattleTable
{
    class RequestEventAnim : EventAnimation<RequestEventDefine>
    {
        //发现需要显示的最小时间
        public const float minDisplayTime = 1;

        public override IEnumerator startUpdate(BattleTableManager table)
        {
            var request = eventArg.getVar<IRequest>("询问");

            if (request is InitReplaceRequest initRq)
            {
                if (!initRq.playersId.Contains(table.player.id)) yield break;

                //打开开始对话框
                table.showStartDialog(initRq);
            }
            else if (request is DiscoverRequest discover)
            {
                bool forSelf = discover.playersId.Contains(table.player.id);
                if (!forSelf)
                    table.setOpponentWaiting(true);
                else
                {
                    // Card references are preferred; the id array is used only when no references
                    // are given.
                    if(discover.cardRefArray != null)
                        table.displayDiscoverDialog(discover.cardRefArray, discover.title);
                    else
                        table.displayDiscoverDialog(discover.cardIdArray, discover.title);
                }

                // Both conditions must clear before the dialog or waiting state is undone. An
                // answer given after 0.3 seconds still waits until _time exceeds 1, and a slow
                // answer keeps the loop running past that.
                while (_time <= minDisplayTime || table.game.answers.getAllRequests().Contains(discover))
                    yield return null;

                if (!forSelf)
                    table.setOpponentWaiting(false);
                else
                {
                    table.closeDiscoverDialog();
                    table.setAllCardHighlightDirty();
                }
            }
        }
    }
}
