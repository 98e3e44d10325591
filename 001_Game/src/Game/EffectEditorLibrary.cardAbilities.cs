/*
 * Exposes card operations as effect-editor action nodes. Most of them return an empty or default
 * result on null input, and otherwise delegate to THHCard, THHPlayer or THHGame. The query nodes
 * gather cards from each player's field and master, in the order of game.players. Nodes that take
 * a Flow and an ActionNode return no value; they publish their event through setOutParam under the
 * name "outEvent". On null input they still write null there before returning, so the output slot
 * is always set. Heal and seal come as obsolete per-target forms returning EventArg[] and newer
 * mass forms returning a single EventArg.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        /// <summary>
        /// 治疗目标卡牌
        /// </summary>
        /// <param name="game"></param>
        /// <param name="card">治疗发动者</param>
        /// <param name="targets">治疗目标</param>
        /// <param name="value">治疗量</param>
        /// <returns></returns>
        [EventNode(typeof(HealEventDefine))]
        [ObsoleteAttribute]
        [ObsoletedKeyMethod(202013, "卡牌", "治疗目标卡牌")]
        [return: ActionNodeParam("治疗事件")]
        [return: NodeParamEventType(typeof(HealEventDefine))]
        public static Task<EventArg[]> healTargetsObsoleteMass(CardEngine game, Card card, [ActionNodeParam("目标卡牌")] Card[] targets, [ActionNodeParam("值")] int value)
        {
            // Null targets give an empty event array rather than null, so callers can iterate the
            // result without a null check.
            if (targets == null) return Task.FromResult(new EventArg[] { });
            return THHCard.healObsolete(targets, game, card, value);
        }

        /// <summary>
        /// Differs from healTargets only in parameter order (the source card comes before targets);
        /// both call THHCard.heal and yield one mass-heal event.
        /// </summary>
        [EventNode(typeof(MassHealEventDefine))]
        [ObsoleteAttribute]
        [THHActionMethod(202039, "卡牌", "治疗目标卡牌")]
        [return: ActionNodeParam("群体治疗事件")]
        [return: NodeParamEventType(typeof(MassHealEventDefine))]
        public static Task<EventArg> healTargetsRuleObsolete(
    CardEngine game,
    Card card,
    [ActionNodeParam("目标卡牌")] Card[] targets,
    [ActionNodeParam("值")] int value)
        {
            if (targets == null)
            {
                // The return is a single event here, so the null-input case returns null instead
                // of the empty array used by the per-target variants.
                return Task.FromResult<EventArg>(null);
            }

            // 否则调用 THHCard.heal(...)
            return THHCard.heal(targets, game, card, value);
        }


        /// <summary>
        /// 治疗目标卡牌
        /// </summary>
        /// <param name="game"></param>
        /// <param name="targets">治疗目标</param>
        /// <param name="source">治疗发动者</param>
        /// <param name="value">治疗量(不带符号)</param>
        /// <returns></returns>
        [EventNode(typeof(MassHealEventDefine))]
        [THHActionMethod(202047, "卡牌", "治疗目标卡牌")]
        [return: ActionNodeParam("群体治疗事件")]
        [return: NodeParamEventType(typeof(MassHealEventDefine))]
        public static Task<EventArg> healTargets(CardEngine game, [ActionNodeParam("目标卡牌")] Card[] targets, [ActionNodeParam("治疗源")] Card source, [ActionNodeParam("值")] int value)
        {
            // Null targets yield a null mass-heal event and THHCard.heal is not called.
            if (targets == null) return Task.FromResult<EventArg>(null);
            return THHCard.heal(targets, game, source, value);
        }



        /// <summary>
        /// Has the same body as healTargetsObsoleteMass; only the registered key and display name
        /// differ, and it carries no EventNode attribute.
        /// </summary>
        [ObsoleteAttribute]
        [ObsoletedKeyMethod(-11, "卡牌", "对目标卡牌造成固定治疗")]
        [return: ActionNodeParam("治疗事件")]
        [return: NodeParamEventType(typeof(HealEventDefine))]
        public static Task<EventArg[]> healSpecificAmountToTargets(CardEngine game, Card card, [ActionNodeParam("目标卡牌")] Card[] targets, [ActionNodeParam("值")] int value)
        {
            if (targets == null) return Task.FromResult(new EventArg[] { });
            return THHCard.healObsolete(targets, game, card, value);
        }

        [ObsoletedKeyMethod(102012, "卡牌", "获取所有仆从", new string[] { "获取所有随从" })]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getAllServants(CardEngine game)
        {
            // Field cards are appended player by player in game.players order, and masters are
            // left out; with 2 and 3 field cards the result holds 5 cards, the first player's
            // first.
            var list = new System.Collections.Generic.List<Card>();
            foreach (var player in game.players)
            {
                list.AddRange(THHPlayer.getField(player));
            }
            return list.ToArray();
        }

        [ObsoletedKeyMethod(102013, "卡牌", "获取所有角色")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getAllCharacters(CardEngine game)
        {
            var list = new System.Collections.Generic.List<Card>();
            foreach (var player in game.players)
            {
                // Each player's master is placed just before that player's field cards, so the
                // result reads master1, field1..., master2, field2....
                list.Add(THHPlayer.getMaster(player));
                list.AddRange(THHPlayer.getField(player));
            }
            return list.ToArray();
        }

        [ObsoletedKeyMethod(102014, "卡牌", "获取友方仆从", new string[] { "获取友方随从" })]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getFriendlyServants(CardEngine game, Card card)
        {
            // Reads card.owner without a guard, so card must be non-null; the cast needs the
            // runtime object from getField to be a Card[], or it throws InvalidCastException.
            return (Card[])THHPlayer.getField(card.owner);
        }

        [ObsoletedKeyMethod(102015, "卡牌", "获取友方角色")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getFriendCharacters(Card card)
        {
            Card user = THHPlayer.getMaster(card.owner);
            Card[] cards = (Card[])THHPlayer.getField(card.owner);
            // The result is one slot longer than the field: the master goes at index 0 and the
            // field is copied from index 1, so 3 field cards give a 4-element array.
            Card[] result = new Card[cards.Length + 1];
            result[0] = user;
            System.Array.Copy(cards, 0, result, 1, cards.Length);
            return result;
        }

        [ObsoletedKeyMethod(102016, "卡牌", "获取敌方仆从", new string[] { "获取敌方随从" })]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getEnemyServants(CardEngine game, Card card)
        {
            return (Card[])THHPlayer.getField(THHGame.getOpponent(game, card.owner));
        }

        [ObsoletedKeyMethod(102017, "卡牌", "获取敌方角色")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getEnemyCharacters(CardEngine game, Card card)
        {
            // The opponent is looked up once for the master and again for the field; both calls
            // take the same arguments.
            Card user = THHPlayer.getMaster(THHGame.getOpponent(game, card.owner));
            Card[] cards = (Card[])THHPlayer.getField(THHGame.getOpponent(game, card.owner));
            Card[] result = new Card[cards.Length + 1];
            result[0] = user;
            System.Array.Copy(cards, 0, result, 1, cards.Length);
            return result;
        }

        [EventNode(typeof(ShackleEventDefine))]
        [ObsoletedKeyMethod(202014, "卡牌", "禁锢")]
        public static async Task freeze(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("卡牌")] Card card, [ActionNodeParam("禁锢事件", false, false, true)][NodeParamEventType(typeof(ShackleEventDefine))] EventArg outEvent)
        {
            // A null card writes a null outEvent and skips the shackle call.
            if (card == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // Reassigning the outEvent parameter only changes the local copy; downstream nodes
            // receive the value only through the setOutParam call that follows.
            outEvent = await THHCard.shackle(card, game);
            setOutParam(flow, node, "outEvent", outEvent);
        }

        /// <summary>
        /// 沉默目标卡牌
        /// </summary>
        /// <param name="game"></param>
        /// <param name="cards">沉默目标</param>
        /// <returns></returns>
        [EventNode(typeof(SilenceEventDefine))]
        [ObsoleteAttribute]
        [ObsoletedKeyMethod(202015, "卡牌", "沉默")]
        [return: ActionNodeParam("封印事件")]
        [return: NodeParamEventType(typeof(SilenceEventDefine))]
        public static Task<EventArg[]> silenceObsoleteMass(CardEngine game, [ActionNodeParam("卡牌")] Card[] cards)
        {
            // Null cards give an empty array, matching the other obsolete per-target nodes.
            if (cards == null) return Task.FromResult(new EventArg[] { });
            return THHCard.silenceObsoleteMass(cards, game);
        }

        /// <summary>
        /// 沉默目标卡牌
        /// </summary>
        /// <param name="game"></param>
        /// <param name="cards">沉默目标</param>
        /// <returns></returns>
        [EventNode(typeof(MassSealEventDefine))]
        [THHActionMethod(202040, "卡牌", "封印")]
        [return: ActionNodeParam("群体封印事件")]
        [return: NodeParamEventType(typeof(MassSealEventDefine))]
        public static Task<EventArg> seal(CardEngine game, [ActionNodeParam("卡牌")] Card[] cards)
        {
            // Null cards yield a null mass-seal event; otherwise all cards are passed together to
            // THHCard.silence.
            if (cards == null) return Task.FromResult<EventArg>(null);
            return THHCard.silence(cards, game);
        }


        [EventNode(typeof(SetCardPropEventDefine))]
        [ObsoletedKeyMethod(202016, "卡牌", "消灭")]
        public static async Task destroy(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("卡牌")] Card[] cards, [ActionNodeParam("卡牌属性更改事件", false, false, true)][NodeParamEventType(typeof(SetCardPropEventDefine))] EventArg[] outEvent)
        {
            // Null cards write a null outEvent; a non-null array, including an empty one, goes to
            // THHCard.kill unchanged.
            if (cards == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // The events from THHCard.kill are published as the node's array output.
            outEvent = await THHCard.kill(cards, game);
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(202017, "卡牌", "强制更新游戏状态")]
        public static Task forceUpdateCardsState(CardEngine game)
        {
            // Returns the updateGameState task directly without awaiting it, so the caller's await
            // covers the whole update.
            return THHGame.updateGameState(game);
        }

        [ObsoletedKeyMethod(102018, "卡牌", "是否濒死")]
        [return: ActionNodeParam("濒死")]
        public static bool isDead(CardEngine game, [ActionNodeParam("卡牌")] Card card, [ActionNodeParam("检查生命值<=0")] bool checkHealth, [ActionNodeParam("检查待摧毁")] bool checkKilled)
        {
            // A null card counts as not dead; both check flags are passed through unchanged.
            if (card == null) return false;
            return THHCard.isDead(card, game, checkHealth, checkKilled);
        }

        [ObsoletedKeyMethod(102019, "卡牌", "获取护甲值")]
        [return: ActionNodeParam("值")]
        public static int getArmor(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card reports 0 armor.
            if (card == null) return 0;
            return THHCard.getArmor(card, game);
        }

        [ObsoletedKeyMethod(102020, "卡牌", "获取相邻卡牌")]
        [return: ActionNodeParam("卡牌")]
        public static Card[] getNearbyCards(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card yields an empty array, not null.
            if (card == null) return new Card[] { };
            return THHCard.getNearbyCards(card);
        }

        [ObsoletedKeyMethod(102021, "卡牌", "卡牌具有宣言")]
        [return: ActionNodeParam("值")]
        public static bool cardHasBattlecry(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card is treated as having no battlecry.
            if (card == null) return false;
            return THHCard.hasBattlecry(card, game);
        }

        [ObsoletedKeyMethod(202021, "卡牌", "触发卡牌宣言")]
        public static async Task triggerBattlecries(CardEngine game, [ActionNodeParam("卡牌")] Card[] cards, [ActionNodeParam("目标卡牌")] Card[] targets)
        {
            // Null cards do nothing, and null entries in the array are skipped.
            if (cards == null) return;
            foreach (var card in cards)
            {
                // Cards are handled one at a time and each trigger is awaited before the next
                // begins, so later cards see the board state left by earlier ones; every card
                // receives the same targets array.
                if (card != null && THHCard.hasBattlecry(card, game))
                {
                    await THHCard.triggerBattlecries(card, game, targets);
                }
            }
        }

        [ObsoletedKeyMethod(102022, "卡牌", "卡牌具有遗言")]
        [return: ActionNodeParam("值")]
        public static bool cardHasDeathrattle(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card is treated as having no deathrattle.
            if (card == null) return false;
            return THHCard.hasDeathRattle(card, game);
        }

        [ObsoletedKeyMethod(202022, "卡牌", "触发卡牌遗言")]
        public static async Task triggerDeathRattles(CardEngine game, [ActionNodeParam("卡牌")] Card[] cards)
        {
            // As with battlecries, deathrattles fire sequentially in array order, and only for
            // non-null cards whose hasDeathRattle check passes.
            if (cards == null) return;
            foreach (var card in cards)
            {
                if (card != null && THHCard.hasDeathRattle(card, game))
                {
                    await THHCard.triggerDeathRattles(card, game);
                }
            }
        }

        [ObsoletedKeyMethod(202023, "卡牌", "触发法术或技能卡牌效果")]
        public static async Task triggerActiveEffect(CardEngine game, [ActionNodeParam("卡牌")] Card[] cards, [ActionNodeParam("目标卡牌")] Card[] targets)
        {
            if (cards == null) return;
            foreach (var card in cards)
            {
                if (card != null)
                {
                    // Spells split in two: a trap, or a spell with the "mission" keyword, is
                    // passed to tryEnterHead with its current pile instead of having its effect
                    // triggered.
                    if (THHCard.isSpell(card))
                    {
                        if (THHCard.isTrap(card, game) || THHCard.hasKeyword(card, game, "mission"))
                        {
                            await THHPlayer.tryEnterHead(THHCard.getOwner(card), game, card.pile, card);
                        }
                        else
                        {
                            // Any other spell triggers its active effect against the given
                            // targets.
                            await THHCard.triggerActiveEffect(card, game, targets);
                        }
                    }
                    else if (THHCard.isSkill(card))
                    {
                        // Skills trigger their active effect directly; cards that are neither
                        // spells nor skills are ignored.
                        await THHCard.triggerActiveEffect(card, game, targets);
                    }
                }
            }
        }

        [THHActionMethod(102028, "卡牌", "卡牌是否是陷阱")]
        [return: ActionNodeParam("值")]
        public static bool cardIsTrap(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card is not a trap.
            if (card == null) return false;
            return THHCard.isTrap(card, game);
        }

        [THHActionMethod(102029, "卡牌", "获取卡牌所在牌堆")]
        [return: ActionNodeParam("牌堆")]
        public static Pile getCardPile(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card yields a null pile; otherwise the card's current pile is returned as is.
            if (card == null) return null;
            return card.pile;
        }

        [ObsoletedKeyMethod(202024, "卡牌", "重置卡牌")]
        public static async Task resetCards(CardEngine game, [ActionNodeParam("卡牌")] Card[] cards)
        {
            if (cards == null) return;
            foreach (var card in cards)
            {
                // Each non-null card is reset in turn, awaiting one reset before starting the
                // next.
                if (card != null) await THHCard.resetCard(card, game);
            }
        }

        [EventNode(typeof(AttackEventDefine))]
        [ObsoletedKeyMethod(202025, "卡牌", "强制攻击目标")]
        public static async Task forceAttackTargets(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("发动攻击的卡牌")] Card[] cards, [ActionNodeParam("目标卡牌")] Card[] targets, [ActionNodeParam("攻击事件", false, false, true)][NodeParamEventType(typeof(AttackEventDefine))] EventArg[] outEvent)
        {
            // If either array is null, a null outEvent is written and no attack happens.
            if (cards == null || targets == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            var eventList = new System.Collections.Generic.List<EventArg>();
            foreach (var card in cards)
            {
                if (card != null)
                {
                    // Every non-null attacker attacks every non-null target, so 2 attackers and 3
                    // targets produce 6 events, grouped by attacker.
                    foreach (var t in targets)
                    {
                        if (t != null)
                        {
                            // Each attack is awaited before the next begins, so later attacks run
                            // against the state left by earlier ones.
                            eventList.Add(await THHCard.forceAttack(card, game, t));
                        }
                    }
                }
            }
            outEvent = eventList.ToArray();
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [EventNode(typeof(SetCardPropEventDefine))]
        [ObsoletedKeyMethod(202026, "卡牌", "本回合攻击次数增加一次")]
        public static async Task extraAttack(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("发动攻击的卡牌")] Card[] cards, [ActionNodeParam("卡牌属性更改事件", false, false, true)][NodeParamEventType(typeof(SetCardPropEventDefine))] EventArg[] outEvent)
        {
            // Null cards write a null outEvent and change nothing.
            if (cards == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            var eventList = new System.Collections.Generic.List<EventArg>();
            foreach (var card in cards)
            {
                if (card != null)
                {
                    // Writes the current attack count minus one, so a card at 1 goes to 0; one
                    // event per non-null card is collected in order.
                    eventList.Add(await THHCard.setAttackTimes(card, game, THHCard.getAttackTimes(card, game) - 1));
                }
            }
            outEvent = eventList.ToArray();
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(102023, "卡牌", "获取合法卡牌使用目标")]
        [return: ActionNodeParam("合法目标集合")]
        public static Card[] getAllLegalCardTargets(CardEngine game, [ActionNodeParam("卡牌")] Card card, [ActionNodeParam("已选卡牌")] Card[] selectedTargets)
        {
            // A null card has no legal targets.
            if (card == null) return new Card[] { };
            // Builds the target list in three steps: the card's full-target active effects, then
            // those effects filtered against the already selected targets, then the targets those
            // effects still allow.
            var effects = THHCard.getFullTargetActiveEffects(card, game);
            var filtedEffects = THHCard.filterTargetEffects(card, game, effects, selectedTargets);
            return THHCard.getAvaliableTargets(card, game, filtedEffects, selectedTargets).ToArray();
        }

        [ObsoletedKeyMethod(102024, "卡牌", "获取合法攻击目标")]
        [return: ActionNodeParam("合法目标集合")]
        public static Card[] getAllLegalAttackTargets(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            if (card == null) return new Card[] { };
            // Candidates are each player's field cards followed by that player's master; only
            // those isAttackable accepts for this card are kept, and the out reason is discarded.
            return game.players.SelectMany(p => THHPlayer.getField(p).Append(THHPlayer.getMaster(p))).Where(c => THHCard.isAttackable(card, game, c, out var _)).ToArray();
        }

        [EventNode(typeof(RevealEventDefine))]
        [ObsoletedKeyMethod(202027, "卡牌", "揭示卡牌")]
        public static async Task revealCard(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("卡牌")] Card card, [ActionNodeParam("揭示事件", false, false, true)][NodeParamEventType(typeof(RevealEventDefine))] EventArg outEvent)
        {
            // A null card writes a null outEvent and reveals nothing.
            if (card == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // Calls Reveal with its boolean flag fixed to true, and publishes the resulting event
            // as outEvent.
            outEvent = await THHGame.Reveal(game, card, true);
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [EventNode(typeof(MoveCardEventDefine), typeof(SetCardPropEventDefine))]
        [ObsoletedKeyMethod(202028, "卡牌", "获得控制权")]
        [return: ActionNodeParam("卡牌")]
        public static async Task takeControl(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家")] Player player, [ActionNodeParam("移动的卡牌")] Card card, [ActionNodeParam("卡牌移动事件", false, false, true)][NodeParamEventType(typeof(MoveCardEventDefine))] EventArg outEvent, [ActionNodeParam("位置")] int position = -1)
        {
            // Either a null card or a null player skips the control change; position defaults to
            // -1 and is passed to THHCard.takeControl unchanged.
            if (card == null || player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            outEvent = await THHCard.takeControl(card, game, player, position);
            setOutParam(flow, node, "outEvent", outEvent);
        }

        [ObsoletedKeyMethod(102025, "卡牌", "是否已蓄力")]
        [return: ActionNodeParam("已蓄力")]
        public static bool isCharged(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card counts as not charged.
            if (card == null) return false;
            return THHCard.isCharged(card, game);
        }

        [ObsoletedKeyMethod(102026, "卡牌", "获取蓄力层数")]
        [return: ActionNodeParam("蓄力层数")]
        public static int getChargedLevel(CardEngine game, [ActionNodeParam("卡牌")] Card card)
        {
            // A null card reports a charge level of 0.
            if (card == null) return 0;
            return THHCard.getChargedLevel(card, game);
        }
    }
}
