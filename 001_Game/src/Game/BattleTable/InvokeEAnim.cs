/*
 * Stages a reveal duel between the acting player's card and the opposing card. Each card that
 * exists is spawned face down at its owner's deck hover point, moved to a left or right display
 * point, and flipped to its face. The self card then plays its notify state on a win, or both wait
 * half a second, before they flip back, return to their decks and are destroyed. Each phase runs
 * both cards' animations together and waits until neither is still updating before the next phase
 * begins.
 */
using System;
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class InvokeEAnim : EventAnimation<RevealDuelEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var youCard = table.getEventCardSnapshot(eventArg, "己方卡牌");
            var oppoCard = table.getEventCardSnapshot(eventArg, "对方卡牌");
            var player = eventArg.getVar<Player>("玩家");
            var result = eventArg.getVar<bool>("是否胜利");
            // With no card on either side there is nothing to show; when only one exists, the null
            // checks below skip the other side's steps.
            if (youCard == null && oppoCard == null)
                yield break;

            TableCard cardUISelf = null, cardUIOppo = null;
            Deck deck;
            Transform dest;
            if (youCard != null)
            {
                deck = (player == table.player) ? table.table.SelfDeck : table.table.EnemyDeck;
                // Position and scale are converted into table space, so the spawned card matches
                // the deck's card height there; for example a deck card height of 2 with a z scale
                // of 0.5 gives 1.
                var localPos = table.WorldToTablePosition(deck.HoverTransform.position);
                var totalSc = table.WorldToTableScale(deck.transform.lossyScale);
                cardUISelf = table.createInvokeCard(youCard, localPos, deck.getCardHeight() * totalSc.z);
                cardUISelf.setFaceup(false, true);
            }
            if (oppoCard != null)
            {
                // The opposing card uses the other side's deck: EnemyDeck when the event's player
                // is the local player, otherwise SelfDeck.
                deck = (player == table.player) ? table.table.EnemyDeck : table.table.SelfDeck;
                var localPos = table.WorldToTablePosition(deck.HoverTransform.position);
                var totalSc = table.WorldToTableScale(deck.transform.lossyScale);
                cardUIOppo = table.createInvokeCard(oppoCard, localPos, deck.getCardHeight() * totalSc.z);
                cardUIOppo.setFaceup(false, true);
            }

            TableAnimation animMoveToSelf = null, animMoveToOppo = null;

            if (cardUISelf)
            {
                // The acting player's card goes to the left display when the acting player is the
                // local one, and to the right otherwise; the opposing card takes the remaining
                // side.
                dest = (player == table.player) ? table.table.LeftDisplayTransform : table.table.RightDisplayTransform;
                animMoveToSelf = new CardTransAnim(cardUISelf, dest, dest.localScale, table.cardShowCurve);
            }
            if (cardUIOppo)
            {
                dest = (player == table.player) ? table.table.RightDisplayTransform : table.table.LeftDisplayTransform;
                animMoveToOppo = new CardTransAnim(cardUIOppo, dest, dest.localScale, table.cardShowCurve);
            }
            // One of the two animations may be null when only one card was spawned.
            while (AnimHelper.isAnyAnimUpdating(table, _deltaTime, animMoveToSelf, animMoveToOppo))
                yield return null;


            AnimAnim animflipFaceSelf = null, animflipFaceOppo = null;
            if (cardUISelf && youCard != null)
            {
                animflipFaceSelf = new AnimAnim(cardUISelf.animator, cardUISelf.onFlipToFace.animName);
                table.setCard(cardUISelf, youCard);
                cardUISelf.animateFaceup(true);
            }
            if (cardUIOppo && oppoCard != null)
            {
                animflipFaceOppo = new AnimAnim(cardUIOppo.animator, cardUIOppo.onFlipToFace.animName);
                table.setCard(cardUIOppo, oppoCard);
                cardUIOppo.animateFaceup(true);
            }
            while (AnimHelper.isAnyAnimUpdating(table, _deltaTime, animflipFaceSelf, animflipFaceOppo))
                yield return null;


            TableAnimation animResult = null;
            // A true result uses the self card's animator, so a win requires that the self card
            // was spawned.
            animResult = result ? //胜负判定，由于此时两卡都anim完成了，此处只需挑一个播放anim即可
                new AnimAnim(cardUISelf.animator, cardUISelf.onNotify.animName) :
                new WaitAnim(0.5f); //敌方胜利，可以让两张卡都等待0.5秒
            while (animResult != null && !animResult.update(table, _deltaTime))
                yield return null;

            AnimAnim animflipBackSelf = null, animflipBackOppo = null;
            if (cardUISelf)
            {
                cardUISelf.animateFaceup(false);
                animflipBackSelf = new AnimAnim(cardUISelf.animator, cardUISelf.onFlipToBack.animName);
            }
            if (cardUIOppo)
            {
                cardUIOppo.animateFaceup(false);
                animflipBackOppo = new AnimAnim(cardUIOppo.animator, cardUIOppo.onFlipToBack.animName);
            }
            while (AnimHelper.isAnyAnimUpdating(table, _deltaTime, animflipBackSelf, animflipBackOppo))
                yield return null;


            TableAnimation animMoveBackSelf = null, animMoveBackOppo = null;
            if (cardUISelf)
            {
                deck = (player == table.player) ? table.table.SelfDeck : table.table.EnemyDeck;
                // Target scale is the deck card height divided by the card's own height, so the
                // card shrinks back to deck size; for example 1 over 4 gives a uniform scale of
                // 0.25.
                animMoveBackSelf = new CardTransAnim(cardUISelf, deck.HoverTransform, Vector3.one * deck.getCardHeight() / cardUISelf.height, table.cardShowCurve);
            }
            if (cardUIOppo)
            {
                deck = (player == table.player) ? table.table.EnemyDeck : table.table.SelfDeck;
                animMoveBackOppo = new CardTransAnim(cardUIOppo, deck.HoverTransform, Vector3.one * deck.getCardHeight() / cardUIOppo.height, table.cardShowCurve);
            }
            while (AnimHelper.isAnyAnimUpdating(table, _deltaTime, animMoveBackSelf, animMoveBackOppo))
                yield return null;
            // Both cards are destroyed after the return trip, so nothing from the duel stays on
            // the table.
            if (cardUISelf)
                UnityEngine.Object.Destroy(cardUISelf.gameObject);
            if (cardUIOppo)
                UnityEngine.Object.Destroy(cardUIOppo.gameObject);
        }
    }
}
