using System.Collections;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game.BattleTable
{
    /// <summary>
    /// Animation of a player using a card: the card's own use sound plays, and a card the opponent
    /// uses is shown at the centre of the table first.
    /// </summary>
    class UseAnimation : EventAnimation<UseEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var card = table.getEventCardSnapshot(eventArg, "卡牌");
            if (card == null)
                yield break;
            table.playCustomSound(card.define, "OnUse");
            if (eventArg.getVar<Player>("玩家") == table.player)
                yield break;
            var position = table.WorldToTablePosition(table.table.CenterDisplayTransform.position);
            var uiCard = table.createInvokeCard(card, position);
            uiCard.setFaceup(true, true);
            TableAnimation anim = null;
            while (!SimpleAnimHelper.update(table, ref anim, uiCard.onShowAnim, uiCard.animator, _deltaTime))
                yield return null;
            uiCard.destroy();
        }
    }
}
