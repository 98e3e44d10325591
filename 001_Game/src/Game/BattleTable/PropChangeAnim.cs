/*
 * Refreshes a card's on-table display after one of its properties changes: it recolors the changed
 * number and, when a servant's silence changes, plays a silence animation. logicUpdate passes the
 * event's card snapshot to getSimpleAnimAndAnimator, which finds the card's UI object and hands it
 * to the update method for its kind. Those methods recolor attack, life, durability or cost
 * through the color helpers, which use the event's own value when present and otherwise ask the
 * game. The card is then refreshed from the snapshot, and any animation that was returned is
 * stepped frame by frame.
 */
using System.Collections;
using System.Collections.Generic;
using BJSYGameCore;
using Game.BattleTable;
using Game.BattleTable.TokenAnim;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UI;
using UnityEngine;

namespace Game.BattleTable
{
    class PropChangeAnim : EventAnimation<CardPropChangeEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var cardShot = table.getEventCardSnapshot(eventArg, "卡牌");
            string onChangeName = eventArg.getVar<string>("属性名称");
            object onChangeValue = eventArg.getVar("值");

            //获取相关动画，刷新显示
            getSimpleAnimAndAnimator(table, cardShot, 
                out Animator animator, out SimpleAnim simpleAnim);

            table.updateCardBySnapshot(cardShot);

            // The animation is skipped when the animator is missing or not active and enabled.
            // Otherwise SimpleAnimHelper.update runs once per frame on the same anim reference,
            // starting from null, until it reports completion.
            if (animator && animator.isActiveAndEnabled && simpleAnim != null)
            {
                AnimAnim anim = null;
                while (!SimpleAnimHelper.update(table, ref anim, simpleAnim, animator, _deltaTime))
                    yield return null;
            }
        }

        /// <summary>
        /// Checks the table's UI collections in a fixed order (servant, master, item, skill, hand)
        /// and acts only on the first one holding the card. A card found in none of them leaves
        /// both outputs null, so nothing is recolored or played.
        /// </summary>
        private void getSimpleAnimAndAnimator(BattleTableManager table, ICardData card,
            out Animator animator, out SimpleAnim simpleAnim)
        {
            simpleAnim = null;
            animator = null;
            //获取相关动画，刷新显示
            if (table.tryGetServant(card, out var servant))
                updateServant(table, card, servant, 
                    out animator, out simpleAnim);
            else if (table.tryGetMaster(card, out var master))
                updateMaster(table, card, master, 
                    out animator, out simpleAnim);
            else if (table.tryGetItem(card, out var item))
                updateItem(table, card, item, 
                    out animator, out simpleAnim);
            else if (table.tryGetSkill(card, out var skill))
                updateSkill(table, card, skill, 
                    out animator, out simpleAnim);
            else if (table.tryGetHand(card, out var hand))
                updateHand(table, card, hand, 
                    out animator, out simpleAnim);
        }

        /// <summary>
        /// Attack and life changes only recolor numbers. A silence change picks onSilenceTrue or
        /// onSilenceFalse together with the servant's animator, and it is the only case in this
        /// class that returns an animation.
        /// </summary>
        private void updateServant(BattleTableManager table, ICardData card, Servant servant,
            out Animator animator, out SimpleAnim simpleAnim)
        {
            var eventArg = this.eventArg;
            string varName = eventArg.getVar<string>("属性名称");
            object varValue = eventArg.getVar<object>("值");
            animator = null;
            simpleAnim = null;
            if (varName == "attack")
                servant.attackNumber.setTextColor(getAttackColor(table, card));
            else if (varName == "currentLife" || varName == "life")
                servant.lifeNumber.setTextColor(getLifeColor(table, card));
            else if (varName == "silence")
            {
                // A bool event value is taken as the new silence state; any other value falls back
                // to asking the game whether the card is silenced.
                bool silence = varValue is bool v ? v : THHCard.isSilenced(card, table.game);
                simpleAnim = silence ? servant.onSilenceTrue : servant.onSilenceFalse;
                animator = servant.animator;
            }
        }

        /// <summary>
        /// Master attack has its own color rule because equipped item attack counts toward its
        /// baseline; no animation is returned.
        /// </summary>
        private void updateMaster(BattleTableManager table, ICardData card, Master master,
            out Animator animator, out SimpleAnim simpleAnim)
        {
            var eventArg = this.eventArg;
            string varName = eventArg.getVar<string>("属性名称");
            animator = null;
            simpleAnim = null;
            if (varName == "life" || varName == "currentLife")
                master.lifeNumber.setTextColor(getLifeColor(table, card));
            else if (varName == "attack")
                master.attackNumber.setTextColor(getMasterAttackColor(table, card));
        }

        /// <summary>
        /// An item's life and current life appear on its durability number, colored by the same
        /// life rule.
        /// </summary>
        private void updateItem(BattleTableManager table, ICardData card, Item item,
            out Animator animator, out SimpleAnim simpleAnim)
        {
            string varName = eventArg.getVar<string>("属性名称");
            animator = null;
            simpleAnim = null;
            if (varName == "attack")
                item.attackNumber.setTextColor(getAttackColor(table, card));
            else if (varName == "currentLife" || varName == "life")
                item.durabilityNumber.setTextColor(getLifeColor(table, card));
        }

        private void updateSkill(BattleTableManager table, ICardData card, Skill skill,
            out Animator animator, out SimpleAnim simpleAnim)
        {
            var eventArg = this.eventArg;
            string varName = eventArg.getVar<string>("属性名称");
            animator = null;
            simpleAnim = null;
            if (varName == "cost")
                skill.costNumber.setTextColor(getCostColor(table, card));
        }

        /// <summary>
        /// The number component is looked up by the card define's type, and a missing component
        /// ends the method without recoloring.
        /// </summary>
        private void updateHand(BattleTableManager table, ICardData card, HandItem hand,
            out Animator animator, out SimpleAnim simpleAnim)
        {
            var eventArg = this.eventArg;
            string varName = eventArg.getVar<string>("属性名称");
            string type = card.define.type;
            animator = null;
            simpleAnim = null;
            if (varName == "attack")
            {
                var num = hand.card.getAttackPropNum(type);
                if (!num)
                    return;
                num.setTextColor(getAttackColor(table, card));
            }
            else if (varName == "currentLife" || varName == "life")
            {
                var num = hand.card.getLifePropNum(type);
                if (!num)
                    return;
                num.setTextColor(getLifeColor(table, card));
            }
            else if (varName == "cost")
            {
                var num = hand.card.getCostPropNum(type);
                if (!num)
                    return;
                num.setTextColor(getCostColor(table, card));
            }
        }

        
        /// <summary>
        /// 获取攻击力字重颜色
        /// </summary>
        private PropertyNumberColor getAttackColor(BattleTableManager table, ICardData card)
        {
            // An int event value is used as the attack; otherwise the game supplies it. Attack at
            // or below the define's base is White and above it Green, so with base 2 a value of 3
            // is Green while 1 stays White; lowered attack has no color of its own.
            object varValue = eventArg.getVar<object>("值");
            var attack = varValue is int v ? v : THHCard.getAttack(card, table.game);

            if (attack <= CardDefineHelper.getAttack(card.define))
                return PropertyNumberColor.White;
            return PropertyNumberColor.Green;
        }
        
        /// <summary>
        /// The White baseline adds table.getMasterItemAttack to the define's attack: with item
        /// attack 3 and base 0, attack 3 is White and 4 is Green.
        /// </summary>
        private PropertyNumberColor getMasterAttackColor(BattleTableManager table, ICardData card)
        {
            object varValue = eventArg.getVar<object>("值");
            int attack = varValue is int v ? v : THHCard.getAttack(card, table.game);

            if (attack <= table.getMasterItemAttack(card) + CardDefineHelper.getAttack(card.define))
                return PropertyNumberColor.White;
            return PropertyNumberColor.Green;
        }

        /// <summary>
        /// The event carries only the side named by the property, so an int value replaces only
        /// that side of life or current life, and the other side is read from the game.
        /// </summary>
        private PropertyNumberColor getLifeColor(BattleTableManager table, ICardData card)
        {
            var eventArg = this.eventArg;
            string varName = eventArg.getVar<string>("属性名称");
            object varValue = eventArg.getVar<object>("值");
            var life = varValue is int tv1 && varName == "life" ? tv1 :
                THHCard.getLife(card, table.game);
            var currentLife = varValue is int tv2 && varName == "currentLife" ? tv2 :
                       THHCard.getCurrentLife(card, table.game);

            var color = PropertyNumberColor.White;
            // Damage wins over buffs. With define life 5 and life 7, current life 6 is Red and
            // current life 7 is Green, while life 5 with current life 5 is White.
            if (currentLife < life)
                color = PropertyNumberColor.Red;
            else if (life > CardDefineHelper.getLife(card.define))
                color = PropertyNumberColor.Green;
            return color;
        }
        /// <summary>
        /// With define cost 4, a cost of 3 is Green, 5 is Red and 4 is White. An int event value is
        /// used when present, otherwise the game's current cost.
        /// </summary>
        private PropertyNumberColor getCostColor(BattleTableManager table, ICardData card)
        {
            object varValue = eventArg.getVar<object>("值");
            var cost = varValue is int v ? v : THHCard.getCost(card, table.game);

            var definecost = CardDefineHelper.getCost(card.define);
            var color = PropertyNumberColor.White;
            if (cost < definecost)
                color = PropertyNumberColor.Green;
            else if (cost > definecost)
                color = PropertyNumberColor.Red;
            return color;
        }

        /// <summary>
        /// Returns true for every next group, so this animation never holds the following group
        /// back.
        /// </summary>
        public override bool continueNextGroup(AnimationGroup nextGroup) => true;
    }
}
