/*
 * Briefly shows a card define to a player unless the event marks it invisible to the viewing side.
 * A face-up copy is created at the left display, its show animation plays, and the copy is then
 * destroyed.
 */
using BJSYGameCore;
using System.Collections;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game.BattleTable
{
    /// <summary>
    /// 揭示卡牌定义动画
    /// </summary>
    public class RevealCardDefineAnim : EventAnimation<RevealCardDefineEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var player = eventArg.getVar<Player>("玩家");
            bool ownerInvisible = eventArg.getVar<bool>("自己不可见");
            bool opponentInvisible = eventArg.getVar<bool>("对手不可见");

            bool isOwner = player == table.player;
            // The owner and the opponent are checked against separate flags, so the reveal can be
            // hidden from either side alone.
            if (isOwner && ownerInvisible)
                yield break;
            if (!isOwner && opponentInvisible)
                yield break;

            var cardDefine = eventArg.getVar<CardDefine>("卡牌定义");
            var position = table.WorldToTablePosition(table.table.LeftDisplayTransform.position);
            var uiCard = table.createInvokeCard(cardDefine, position);

            if (uiCard)
            {
                uiCard.setFaceup(true, true);

                AnimAnim anim = null;

                while (!SimpleAnimHelper.update(table, ref anim, uiCard.onShowAnim, uiCard.animator, _deltaTime))
                    yield return null;

                uiCard.destroy();
            }
        }
    }
}
