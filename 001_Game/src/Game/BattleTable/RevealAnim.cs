/*
 * Shows a card being revealed by flying a temporary copy from the card's current place to the left
 * display. If the card was hidden, the copy flips face up, holds for a second, flips back and then
 * returns. The two static helpers choose the source transform and the source card height from the
 * card's pile. The transform helper runs again at the end, so the return trip targets wherever the
 * card is at that moment. The real hand card stays hidden during the trip and is shown again
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using BJSYGameCore;
using Game.BattleTable.TokenAnim;
using TouhouCardEngine;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class RevealAnim : EventAnimation<RevealEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var card = table.getEventCardSnapshot(eventArg, "卡牌");
            var player = eventArg.getVar<Player>("玩家");
            bool isRemoting = eventArg.getVar<bool>("播放动画");
            // Nothing plays when isRemoting is false or no snapshot was found.
            if (!isRemoting || card == null)
                yield break;
            var targetTrans = getCardTargetTransfrom(table, card);
            float startHeight = getCardStartHeight(table, card);
            // The copy starts face up only for the local player's own card in hand; any other
            // revealed card starts face down and is flipped around the hold.
            bool faceup = player == table.player && card.pile != null && card.pile.name == "Hand";
            Vector3 originPos = targetTrans?.position ?? Vector3.zero;
            var uiCard = table.createInvokeCard(card, table.WorldToTablePosition(originPos));
            uiCard.setFaceup(faceup, true);
            // Scales the copy to the source card's on-screen height. A hand card 100 tall with
            // lossy scale 0.5 gives a start height of 50, so a copy 200 tall gets scale 0.25. With
            // no recognised pile the start height is 0, and the copy starts at zero scale.
            Vector3 originScale = Vector3.one * startHeight / uiCard.height;
            uiCard.transform.localScale = originScale;

            //隐藏手牌显示
            if(table.tryGetHand(card, out var hand))
                hand.card.setVisible(false);

            //创建过渡动画
            TableAnimation anim = new CardTransAnim(uiCard, table.table.LeftDisplayTransform,
                    table.table.LeftDisplayTransform.localScale, table.cardShowCurve);
            
            while (!anim.update(table, _deltaTime))
                yield return null;

            AnimAnim flipAnim = null;

            //显示对应牌面
            if (!faceup)
            {
                table.setCard(uiCard, card);
                uiCard.animateFaceup(true);
                while (!SimpleAnimHelper.update(table, 
                    ref flipAnim, uiCard.onFlipToFace, uiCard.animator, _deltaTime))
                    yield return null;
                // Resetting flipAnim lets the next SimpleAnimHelper.update call start from null
                // again, as the first call did.
                flipAnim = null;
            }

            var waitAnim = new WaitAnim(1);
            while (!waitAnim.update(table, _deltaTime))
                yield return null;
            
            //显示对应背面
            if (!faceup)
            {
                uiCard.animateFaceup(false);
                while (!SimpleAnimHelper.update(table, 
                    ref flipAnim, uiCard.onFlipToBack, uiCard.animator, _deltaTime))
                    yield return null;
                flipAnim = null;
            }

            //放回原位
            targetTrans = getCardTargetTransfrom(table, card);
            anim = new CardTransAnim(uiCard, targetTrans, originScale, table.cardShowCurve);
            while (!anim.update(table, _deltaTime))
                yield return null;

            //销毁临时牌
            if (uiCard)
                Object.Destroy(uiCard.gameObject);
            //还原手牌显示
            if (hand)
                hand.card.setVisible(true);
        }

        /// <summary>
        /// Deck and grave piles resolve to their deck UI, and a hand pile resolves to the card's
        /// hand UI or else the hand list. Anything else, including no pile, resolves to the center
        /// display.
        /// </summary>
        public static Transform getCardTargetTransfrom(BattleTableManager table, CardSnapshot card)
        {
            Transform targetTrans = table.table.CenterDisplayTransform;
            if (card.pile is Pile pile)
            {
                if (pile.name == "Deck" || pile.name == "Grave")
                    targetTrans = table.getDeckUI(pile).transform;
                else if (pile.name == "Hand")
                {
                    if (table.tryGetHand(card, out var uiHand))
                        targetTrans = uiHand.transform;
                    else
                        targetTrans = table.getHandList(pile).transform;
                }
            }
            return targetTrans;
        }

        /// <summary>
        /// Only deck, grave and hand cards give a height; a hand pile without the card's hand UI,
        /// or any other pile, returns 0.
        /// </summary>
        public static float getCardStartHeight(BattleTableManager table, CardSnapshot card)
        {
            float startHeight = 0;
            if (card.pile is Pile pile)
            {
                if (pile.name == "Deck" || pile.name == "Grave")
                    startHeight = table.getDeckUI(pile).getCardHeight();
                else if (pile.name == "Hand")
                {
                    if (table.tryGetHand(card, out var uiHand))
                        startHeight = uiHand.card.height * uiHand.card.transform.lossyScale.z;
                }
            }
            return startHeight;
        }
    }
}
