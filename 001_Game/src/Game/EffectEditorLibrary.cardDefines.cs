/*
 * Exposes card and card-definition operations as editor action nodes, each a static method whose
 * attributed parameters become node inputs and outputs. Event-producing nodes follow one pattern:
 * check their inputs, await a method on the card, then publish the returned event or events
 * through setOutParam under the name of the outEvent parameter, writing null when inputs are
 * missing. Query nodes return a neutral default (false, 0, null or an empty array) for null inputs
 * instead of throwing. Batch nodes walk their card arrays in order, skip null entries and await
 * each card before moving to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
namespace Game
{
    public static partial class EffectEditorLibrary
    {
        [EventNode(typeof(BeChargedEventDefine))]
        [ObsoletedKeyMethod(202033, "卡牌", "设置蓄力层数")]
        public static async Task setChargedLevel(CardEngine game,
            Flow flow, ActionNode node,
            [ActionNodeParam("卡牌")] Card card,
            [ActionNodeParam("蓄力层数")] int level,
            [ActionNodeParam("蓄力事件", false, false, true)][NodeParamEventType(typeof(BeChargedEventDefine))] EventArg outEvent
            )
        {
            // A null card still writes the output event as null, so the event output is set on
            // every path through this node.
            if (card == null)
            {
                setOutParam(flow, node, nameof(outEvent), null);
                return;
            }
            // The level is passed through unchanged; any range rule is left to the card's
            // setChargeLevel.
            outEvent = await card.setChargeLevel(game,level);
            setOutParam(flow, node, nameof(outEvent), outEvent);
        }
        ////////////////////////////
        //  卡牌属性可见性相关
        ////////////////////////////
        [EventNode(typeof(ChangeCardPropVisibilityEventDefine))]
        [THHActionMethod(202048, "卡牌", "设置卡牌属性可见性")]
        [return: ActionNodeParam("卡牌")]
        public static async Task setCardPropVisibility(Flow flow, ActionNode node, CardEngine game,
            [ActionNodeParam("卡牌")] Card[] cards,
            [ActionNodeParam("属性名称")] string propName,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("可见")] bool visible,
            [ActionNodeParam("卡牌属性可见性更改事件", false, false, true)][NodeParamEventType(typeof(ChangeCardPropVisibilityEventDefine))] EventArg[] outEvent)
        {
            // All three inputs are required; if any is null the node publishes a null event array
            // rather than an empty one.
            if (cards == null || player == null || propName == null) 
            { 
                setOutParam(flow, node, nameof(outEvent), null);
                return;
            }
            // One event is collected per non-null card, in input order, so the array can be
            // shorter than cards: for [a, null, b] it holds two events.
            List<EventArg> resList = new List<EventArg>();
            foreach (var card in cards)
            {
                if (card != null)
                {
                    // The node takes a visibility flag but the card method takes an invisibility
                    // flag, so the value is negated: visible = true passes false.
                    resList.Add(await card.setPropInvisibleTo(game, propName, player, !visible));
                }
            }
            // Assigning the parameter only changes a local copy; setOutParam on the next line is
            // what makes the events visible to the flow.
            outEvent = resList.ToArray();
            setOutParam(flow, node, nameof(outEvent), outEvent);            
        }
        [THHActionMethod(106030, "卡牌", "卡牌属性是否可见")]
        [return: ActionNodeParam("可见")]
        public static bool isCardPropVisibleTo([ActionNodeParam("卡牌")] Card card, [ActionNodeParam("属性名称")] string propName, [ActionNodeParam("玩家")] Player player)
        {
            
            // Missing inputs are reported as not visible.
            if (card == null || player == null || propName == null) 
            {
                return false;
            }
            // Negates the card's invisibility check back into the visibility this node reports.
            return !card.isPropInvisibleTo(propName, player);
        }
        [EventNode(typeof(ChangeCardVisibilityEventDefine))]
        [THHActionMethod(202049, "卡牌", "设置卡牌可见性")]
        [return: ActionNodeParam("卡牌")]
        public static async Task setCardVisibility(Flow flow, ActionNode node, CardEngine game,
            [ActionNodeParam("卡牌")] Card[] cards,
            [ActionNodeParam("玩家")] Player player,
            [ActionNodeParam("可见")] bool visible,
            [ActionNodeParam("卡牌可见性更改事件", false, false, true)][NodeParamEventType(typeof(ChangeCardVisibilityEventDefine))] EventArg[] outEvent)
        {
            // Unlike the property version, propName is not an input here, so only cards and player
            // are checked.
            if (cards == null || player == null) 
            { 
                setOutParam(flow, node, nameof(outEvent), null);
                return;
            }
            // Result order and length follow the non-null cards, as in setCardPropVisibility.
            List<EventArg> resList = new List<EventArg>();
            foreach (var card in cards)
            {
                if (card != null)
                {
                    // Here visible is passed as-is, because setCardVisibleTo takes the visibility
                    // flag directly.
                    resList.Add(await card.setCardVisibleTo(game, player, visible));
                }
            }
            outEvent = resList.ToArray();
            setOutParam(flow, node, nameof(outEvent), outEvent);
        }
        [THHActionMethod(106031, "卡牌", "卡牌是否可见")]
        [return: ActionNodeParam("可见")]
        public static bool isCardVisibleTo([ActionNodeParam("卡牌")] Card card, [ActionNodeParam("玩家")] Player player)
        {
            
            // A null card or player reads as not visible.
            if (card == null || player == null) 
            {
                return false;
            }
            return card.isCardVisibleTo(player);
        }
        ////////////
        /// 卡牌定义操作
        ////////////
        /// <summary>
        ///  获取所有卡牌定义
        /// </summary>
        [ObsoletedKeyMethod(103001, "卡牌定义", "获取所有卡牌定义")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine[] getAllCardDefines(CardEngine game)
        {
            // Returns whatever the engine holds, with no filtering by type or pool.
            return game.getDefines();
        }
        /// <summary>
        ///  获取卡牌定义
        /// </summary>
        [System.Obsolete]
        [ObsoletedKeyMethod(103002, "卡牌定义", "获取卡牌定义")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine getCardDefine(CardEngine game,

            [ActionNodeParam("卡牌引用", true)] DefineReference cardRef
            )
        {
            // A null reference yields null without touching the engine.
            if (cardRef == null) { return null; }
            return game.getDefine(cardRef.cardPoolId, cardRef.defineId);
        }
        /// <summary>
        /// 获取多张卡牌定义
        /// </summary>
        [ObsoletedKeyMethod(103003, "卡牌定义", "获取卡牌定义列表")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine[] getCardDefineArray(CardEngine game, [ActionNodeParam("卡牌引用", true)] DefineReference[] cardRefs)
        {
            // Null or empty input gives an empty array, never null, so callers can iterate the
            // result directly.
            if (cardRefs == null || cardRefs.Length < 1) { return new CardDefine[0]; }
            CardDefine[] res = new CardDefine[cardRefs.Length];
            // The result has one slot per reference, and slot i always corresponds to cardRefs[i].
            for (int i = 0; i < cardRefs.Length; i++)
            {
                // Each definition is resolved from its pool id and define id.
                res[i] = game.getDefine(cardRefs[i].cardPoolId, cardRefs[i].defineId);
            }
            return res;
        }
        /// <summary>
        /// 判断卡牌定义是否具有标签
        /// </summary>
        [ObsoletedKeyMethod(103004, "卡牌定义", "卡牌定义是否具有标签")]
        [return: ActionNodeParam("值")]
        public static bool cardDefineHasTag([ActionNodeParam("卡牌定义")] CardDefine cardDefine, [ActionNodeParam("标签")] CardTagName tag)
        {
            // Both the definition and the tag must be present; otherwise the answer is false.
            if (cardDefine == null || tag == null) { return false; }
            return CardDefineHelper.hasTag(cardDefine, tag);
        }
        /// <summary>
        /// 获取卡牌定义的标签列表
        /// </summary>
        [THHActionMethod(103019, "卡牌定义", "获取卡牌定义的标签列表")]
        [return: ActionNodeParam("标签列表")]
        public static string[] getCardDefineTagList([ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            // Returns an empty array rather than null for a missing definition.
            if (cardDefine == null) { return Array.Empty<string>(); }
            return CardDefineHelper.getTags(cardDefine);
        }
        /// <summary>
        ///  获取随机卡牌定义
        /// </summary>
        [ObsoletedKeyMethod(-8, "卡牌定义", "获取随机卡牌定义")]
        [Obsolete]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine getRandomCardDefine(CardEngine game, [ActionNodeParam("卡牌定义")] CardDefine[] cardDefines)
        {
            // No candidates means no definition is chosen.
            if (cardDefines == null || cardDefines.Length < 1) { return null; }
            // A single candidate is returned directly, without calling game.randomInt.
            if (cardDefines.Length == 1) { return cardDefines[0]; }
            // Otherwise the engine's random source picks an index, with bounds 0 and Length - 1
            // passed to randomInt.
            return cardDefines[game.randomInt(0, cardDefines.Length - 1)];
        }
        /// <summary>
        /// 判断卡牌定义类型
        /// </summary>
        [System.Obsolete]
        [ObsoletedKeyMethod(103005, "卡牌定义", "卡牌定义类型判断")]
        [return: ActionNodeParam("真值")]
        public static bool IsCardDefineOfTypeObsolete([ActionNodeParam("卡牌定义")] CardDefine card, [ActionNodeParam("卡牌类型", true)] CardDefineSelect select)
        {
            if (card == null) { return false; }
            // Only Spell, Servant, Master and Skill have explicit cases.
            switch (select)
            {
                case CardDefineSelect.Spell:
                    return CardDefineHelper.isSpell(card);
                case CardDefineSelect.Servant:
                    return CardDefineHelper.isServant(card);
                case CardDefineSelect.Master:
                    return CardDefineHelper.isMaster(card);
                case CardDefineSelect.Skill:
                    return CardDefineHelper.isSkill(card);
            }
            // Every other select value, including one with no case above, is answered by the item
            // check.
            return CardDefineHelper.isItem(card);
        }
        [ObsoletedKeyMethod(103024, "卡牌定义", "卡牌定义类型判断")]
        [return: ActionNodeParam("真值")]
        public static bool IsCardDefineOfType([ActionNodeParam("卡牌定义")] CardDefine card, [ActionNodeParam("卡牌类型")] CardType type)
        {
            // A null type input is treated as no match.
            if (card == null || type == null) { return false; }
            // The match compares the definition's type string with the value carried by the
            // CardType input.
            return card.type == type.value;
        }
        /// <summary>
        /// 判断卡牌定义关键词
        /// </summary>
        [ObsoletedKeyMethod(103006, "卡牌定义", "卡牌定义关键词判断")]
        [return: ActionNodeParam("真值")]
        public static bool CardDefineHasKeywords([ActionNodeParam("卡牌定义")] CardDefine card, [ActionNodeParam("关键词")] KeywordName select)
        {
            // Only the definition is null-checked; the keyword is passed to hasKeyword as given.
            if (card == null) { return false; }
            return CardDefineHelper.hasKeyword(card,select);
        }
        /// <summary>
        /// 获取指向的卡牌定义
        /// </summary>
        [ObsoletedKeyMethod(103007, "卡牌定义", "获取目标卡牌的定义列表")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine[] getTagetCardDefineArray([ActionNodeParam("卡牌")] Card[] cards)
        {
            // Unlike getCardDefineArray, null or empty input returns null here, not an empty
            // array.
            if (cards == null || cards.Length < 1) { return null; }
            CardDefine[] defines = new CardDefine[cards.Length];
            // Slot i holds the definition of cards[i], so the output lines up index by index with
            // the input.
            for (int i = 0; i < cards.Length; i++) { defines[i] = cards[i].define; }
            return defines;
        }
        /// <summary>
        /// 获取指向的卡牌定义
        /// </summary>
        [ObsoletedKeyMethod(103008, "卡牌定义", "获取单张卡牌的定义")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine getSpecificCardDefine([ActionNodeParam("卡牌")] Card card)
        {
            // A null card gives a null definition.
            return card?.define;
        }
        /// <summary>
        /// 变身
        /// </summary>
        [EventNode(typeof(SetCardDefineEventDefine))]
        [ObsoletedKeyMethod(202029, "卡牌定义", "变形为卡牌定义")]
        [return: ActionNodeParam("卡牌")]
        public static async Task<Card> cardSetDefine(CardEngine game, Flow flow, ActionNode node,
            [ActionNodeParam("卡牌")] Card card,
            [ActionNodeParam("卡牌定义")] CardDefine define,
            [ActionNodeParam("是否重置卡牌")] bool isreset,
            [ActionNodeParam("设置卡牌定义事件", false, false, true)][NodeParamEventType(typeof(SetCardDefineEventDefine))] EventArg outEvent)
        {
            // Without a definition the node publishes a null event and returns the input card
            // unchanged.
            if (define == null)
            {
                setOutParam(flow, node, nameof(outEvent), null);
                return card;
            }
            // isreset is forwarded to the card, which decides whether its state is reset along
            // with the new definition.
            outEvent = await card.setDefine(game, define, isreset);
            setOutParam(flow, node, nameof(outEvent), outEvent);
            // The returned card is read from the event's variable named 卡牌; if the event is null
            // the node returns null.
            return outEvent?.getVar<Card>("卡牌");
        }
        /// <summary>
        /// 获取卡牌定义属性
        /// </summary>
        [System.Obsolete]
        [ObsoletedKeyMethod(103009, "卡牌定义", "获取卡牌定义属性（过时）")]
        [return: ActionNodeParam("值")]
        public static object getCardDefineProp([ActionNodeParam("卡牌定义")] CardDefine card, [ActionNodeParam("属性名称")] string propName)
        {
            // Reads the property as an untyped object, so callers must cast the value themselves.
            if (card == null) { return null; }
            return card.getProp<object>(propName);
        }
        [THHActionMethod(103020, "卡牌定义", "获取卡牌定义属性")]
        [return: ActionNodeParam("值")]
        public static object getCardDefinePropByPropertyName([ActionNodeParam("卡牌定义")] CardDefine card, [ActionNodeParam("属性名称")] CardDefinePropertyGetterName propName)
        {
            // Same lookup as getCardDefineProp, but the name comes from a
            // CardDefinePropertyGetterName input.
            if (card == null) { return null; }
            return card.getProp<object>(propName);
        }
        /// <summary>
        /// 获取卡牌定义花费
        /// </summary>
        [ObsoletedKeyMethod(103010, "卡牌定义", "获取卡牌定义花费")]
        [return: ActionNodeParam("值")]
        public static int getCardDefineCost([ActionNodeParam("卡牌定义")] CardDefine card)
        {
            // A missing definition counts as cost 0.
            if (card == null) { return 0; }
            return CardDefineHelper.getCost(card);
        }
        /// <summary>
        /// 获取卡牌定义攻击力
        /// </summary>
        [ObsoletedKeyMethod(103011, "卡牌定义", "获取卡牌定义攻击力")]
        [return: ActionNodeParam("值")]
        public static int getCardDefineAttack([ActionNodeParam("卡牌定义")] CardDefine card)
        {
            // A missing definition counts as attack 0.
            if (card == null) { return 0; }
            return CardDefineHelper.getAttack(card);
        }
        /// <summary>
        /// 获取卡牌定义生命值
        /// </summary>
        [ObsoletedKeyMethod(103012, "卡牌定义", "获取卡牌定义生命值")]
        [return: ActionNodeParam("值")]
        public static int getCardDefineMaxLife([ActionNodeParam("卡牌定义")] CardDefine card)
        {
            // A missing definition counts as life 0.
            if (card == null) { return 0; }
            return CardDefineHelper.getLife(card);
        }
        /// <summary>
        /// 获取卡牌定义法术伤害
        /// </summary>
        [ObsoletedKeyMethod(103013, "卡牌定义", "获取卡牌定义法术伤害")]
        [return: ActionNodeParam("伤害")]
        public static int getCardDefineSpellDamage([ActionNodeParam("卡牌定义")] CardDefine card)
        {
            // A missing definition counts as spell damage 0.
            if (card == null) { return 0; }
            return CardDefineHelper.getSpellDamage(card);
        }
        /// <summary>
        /// 获取卡牌定义是否是衍生牌
        /// </summary>
        [return: ActionNodeParam("真值")]
        [ObsoletedKeyMethod(103014, "卡牌定义", "是否为衍生牌")]
        public static bool isToken([ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            // A missing definition is not treated as a token.
            if (cardDefine == null) { return false; }
            return CardDefineHelper.isToken(cardDefine);
        }
        /// <summary>
        /// 获取卡牌定义的技能对应的定义
        /// </summary>
        [ObsoletedKeyMethod(103015, "卡牌定义", "获取英雄牌技能")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine getSkill(CardEngine game,[ActionNodeParam("卡牌定义")] CardDefine card)
        {
            // The skill reference is read from the definition only when one is given; a missing
            // reference ends the lookup with null.
            var skillRef = card == null ? null : THHCard.getSkillRef(card);
            if (skillRef == null) { return null; }
            try
            {
                // A reference that names no known definition makes getDefine throw
                // UnknowDefineException, which is turned into null below.
                return game.getDefine(skillRef);
            }
            catch (UnknowDefineException)
            {
                return null;
            }
        }
        /// <summary>
        /// 获取卡牌定义对应的角色定义
        /// </summary>
        [ObsoletedKeyMethod(103016, "卡牌定义", "获取卡牌定义对应角色")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine getCardDefineCharacter(CardEngine game, [ActionNodeParam("卡牌定义")] CardDefine card)
        {
            // Same resolution pattern as getSkill, using the character reference from CATEGORY.
            var characterRef = card == null ? null : CATEGORY.getCharacterRef(card);
            if (characterRef == null) { return null; }
            try
            {
                // An unknown character definition is reported as null through the catch below.
                return game.getDefine(characterRef);
            }
            catch (UnknowDefineException)
            {
                return null;
            }
        }
        /// <summary>
        /// 获取卡牌定义是否可收藏
        /// </summary>
        [Obsolete]
        [ObsoletedKeyMethod(-12, "卡牌定义", "卡牌是否可收藏")]
        [return: ActionNodeParam("可收藏")]
        public static bool isCardDefineCollectible([ActionNodeParam("卡牌定义")] CardDefine card)
        {
            // A definition counts as collectible only if it is none of master, skill or token.
            return !CardDefineHelper.isMaster(card) && !CardDefineHelper.isSkill(card)&&!CardDefineHelper.isToken(card);
        }
        /// <summary>
        /// 触发卡牌定义的宣言
        /// </summary>
        [ObsoletedKeyMethod(202030, "卡牌定义", "触发卡牌定义宣言")]
        public static async Task triggerCardDefineBattlecry(CardEngine game,[ActionNodeParam("卡牌定义")] CardDefine cardDefine, [ActionNodeParam("卡牌")] Card[] cards, [ActionNodeParam("目标卡牌")] Card[] targets)
        {
            // A null cards array ends the node at once; a null cardDefine is passed through to
            // each card.
            if (cards == null) { return; }
            foreach (var card in cards)
            {
                if (card != null)
                {
                    // Each card's battlecry is awaited before the next card starts, and every card
                    // receives the same targets array.
                    await card.triggerCardDefineBattlecries(game, cardDefine, targets);
                }
            }
        }
        /// <summary>
        /// 判断卡牌定义是否具有宣言效果
        /// </summary>
        [ObsoletedKeyMethod(103017, "卡牌定义", "卡牌定义具有宣言")]
        [return: ActionNodeParam("值")]
        public static bool cardDefineHasBattlecry([ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            if (cardDefine == null) { return false; }
            // The decision rests only on the definition's effect list, as read by EffectHelper.
            return EffectHelper.hasBattlecry(cardDefine.getEffects());
        }
        /// <summary>
        /// 触发卡牌定义的遗言
        /// </summary>
        [ObsoletedKeyMethod(202031, "卡牌定义", "触发卡牌定义遗言")]
        public static async Task triggerCardDefineDeathRattles(CardEngine game, [ActionNodeParam("卡牌定义")]CardDefine cardDefine, [ActionNodeParam("卡牌")] Card[] cards)
        {
            // Skips everything for a null array; null entries are skipped inside the loop.
            if (cards == null) { return; }
            foreach(var card in cards)
            {
                if (card != null)
                {
                    // Deathrattles run card by card, each awaited in turn.
                    await card.triggerCardDefineDeathRattles(game, cardDefine);
                }
            }
        }
        /// <summary>
        /// 判断卡牌定义是否包含遗言效果
        /// </summary>
        [ObsoletedKeyMethod(103018, "卡牌定义", "卡牌定义具有遗言")]
        [return: ActionNodeParam("值")]
        public static bool cardDefineHasDeathrattle([ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            if (cardDefine == null) { return false; }
            // Checks the effect list for deathrattle effects in the same way as
            // cardDefineHasBattlecry.
            return EffectHelper.hasDeathRattles(cardDefine.getEffects());
        }
        /// <summary>
        /// 触发卡牌定义的法术效果
        /// </summary>
        [ObsoletedKeyMethod(202032, "卡牌定义", "触发法术或技能卡牌定义效果")]
        public static async Task activeSpellCardDefineEffect(CardEngine game, [ActionNodeParam("卡牌定义")] CardDefine cardDefine, [ActionNodeParam("卡牌")] Card[] cards, [ActionNodeParam("目标卡牌")] Card[] targets)
        {
            // Needs both cards and a definition before doing anything.
            if (cards == null || cardDefine == null) { return; }
            // Definitions that are neither spell nor skill are ignored without raising any error.
            if (!CardDefineHelper.isSpell(cardDefine) && !CardDefineHelper.isSkill(cardDefine)) { return; }
            foreach (var card in cards)
            {
                if (card != null)
                {
                    // The same targets array is passed to every card's activation.
                    await card.triggerCardDefineActiveEffect(game, cardDefine, targets);
                }
            }
        }
        [THHActionMethod(103021, "卡牌定义", "卡牌定义是否是陷阱")]
        [return: ActionNodeParam("值")]
        public static bool cardDefineIsTrap(CardEngine game, [ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            if (cardDefine == null) { return false; }
            // Whether a definition counts as a trap is decided from its effects, not from its
            // type.
            return EffectHelper.hasTrap(cardDefine.getEffects());
        }
        [THHActionMethod(103022, "卡牌定义", "获取卡牌定义的合法使用目标")]
        [return: ActionNodeParam("合法目标集合")]
        public static Card[] getAllLegalCardDefineTargets(CardEngine game, [ActionNodeParam("卡牌定义")] CardDefine cardDefine, [ActionNodeParam("源卡牌")] Card source, [ActionNodeParam("已选卡牌")] Card[] selectedCards)
        {
            // Without a definition or source there are no legal targets, so an empty array is
            // returned.
            if (cardDefine == null || source == null) { return Array.Empty<Card>(); }
            // Collects the definition's targeting effects as they apply to this source card.
            Effect[] effects = cardDefine.getFullTargetActiveEffects(game, source);
            // Each effect is paired with a null buff so it fits filterTargetEffects, which also
            // receives the cards already selected.
            source.filterTargetEffects(game, effects.Select(e => new BuffEffectPair(null, e)), selectedCards);
            // The targets that are returned come from the definition, computed for the same source
            // and selected cards.
            return cardDefine.getAvaliableTargets(game, source, selectedCards);
        }
        [THHActionMethod(103023, "卡牌定义", "获取卡牌定义的类型")]
        [return: ActionNodeParam("卡牌类型")]
        public static string getCardDefineType([ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            // Returns the raw type string, or null when the definition is missing.
            if (cardDefine == null) { return null; }
            return cardDefine.type;
        }
        [THHActionMethod(103025, "卡牌定义", "获取卡牌定义所属卡池")]
        [return: ActionNodeParam("卡池引用")]
        public static CardPoolIDProxy getCardPoolOfCardDefine([ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            if (cardDefine == null) { return null; }
            // The pool id is wrapped in a new proxy on each call.
            return new CardPoolIDProxy(cardDefine.cardPoolId);
        }
        [THHActionMethod(203001, "卡牌定义", "展示卡牌定义")]
        public static Task revealCardDefine(CardEngine game,[ActionNodeParam("卡牌定义")] CardDefine cardDefine, [ActionNodeParam("玩家")] Player player,[ActionNodeParam("自己不可见")] bool invisibleForSelf,[ActionNodeParam("对手不可见")] bool invisibleForOppo)
        {
            // A missing definition returns an already completed task, so an awaiting flow
            // continues with nothing revealed.
            if (cardDefine == null) { return Task.CompletedTask; }
            // The two flags are forwarded unchanged and decide whether the reveal is hidden from
            // the owner or from the opponent.
            return THHGame.revealCardDefine(game, cardDefine, player, invisibleForSelf, invisibleForOppo);
        }
        [THHActionMethod(203002, "卡牌定义", "复制卡牌定义")]
        public static CardDefine cloneCardDefine(CardEngine game,[ActionNodeParam("卡牌定义")] CardDefine cardDefine)
        {
            if (cardDefine == null) { return null; }
            // The copy is made by THHGame.cloneCardDefine; a null input yields null.
            return THHGame.cloneCardDefine(game, cardDefine);
        }
        [THHActionMethod(203003, "卡牌定义", "设置卡牌定义属性")]
        public static void setCardDefineProp(CardEngine game, [ActionNodeParam("卡牌定义")] CardDefine cardDefine, [ActionNodeParam("属性名称")] CardDefinePropertyGetterName name,[ActionNodeParam("值")] object value)
        {
            // The write is skipped silently when the definition is missing, the name is null or
            // the definition reports it is not editable.
            if (cardDefine == null || name == null || !cardDefine.isEditable()) { return; }
            cardDefine.setProp(name, value);
        }
        [THHActionMethod(203004, "卡牌定义", "拼接卡牌定义")]
        public static CardDefine conjoinCardDefines(CardEngine game,[ActionNodeParam("卡牌定义", false, true)] CardDefine[] cardDefines)
        {
            // Only the array itself is checked; its entries are passed to conjoinCardDefines as
            // given.
            if (cardDefines == null) { return null; }
            return THHGame.conjoinCardDefines(game, cardDefines);
        }
    }
}
