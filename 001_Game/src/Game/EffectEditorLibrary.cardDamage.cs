/*
 * Exposes card queries and card, armor, discard and damage actions as effect-editor nodes, each
 * tagged by an attribute with a numeric key, a category and a label. Each method checks its main
 * input for null and forwards to engine or extension methods on Card, Player or Card[]. Damage
 * nodes share one path: base damage plus a "+" addend, optionally run through the source owner's
 * getSpellDamage, then passed to a whole-array, random-split or random-count routine.
 * Obsolete-marked nodes return an event array, while the others return one mass or split event.
 * Armor nodes write their event through setOutParam instead of returning it.
 */
namespace Game
{
    using System;
    using System.Threading.Tasks;
    using TouhouCardEngine;
    using TouhouCardEngine.Interfaces;
    using TouhouCardEngine.Shared;
    using TouhouHeartstone;
    public static partial class EffectEditorLibrary
    {
        /// <summary>
        /// 获取卡牌的最大生命值
        /// </summary>
        [ObsoletedKeyMethod(102007, "卡牌", "获取最大生命值")]
        [return: ActionNodeParam("值", false, false, false)]
        public static int getMaxLife(CardEngine game, [ActionNodeParam("卡牌", false, false, false)] Card card)
        {
            // A null card yields 0. Note the naming: this node, getMaxLife, calls card.getLife,
            // while the node named getLife below calls card.getCurrentLife.
            if (card == null)
            {
                return 0;
            }
            return card.getLife(game);
        }
        /// <summary>
        /// 获取卡牌当前生命值
        /// </summary>
        [ObsoletedKeyMethod(102008, "卡牌", "获取当前生命值")]
        [return: ActionNodeParam("值", false, false, false)]
        public static int getLife(CardEngine game, [ActionNodeParam("卡牌", false, false, false)] Card card)
        {
            // A null card yields 0; otherwise the value is the card's current life from
            // getCurrentLife, not the maximum that getMaxLife reads.
            if (card == null)
            {
                return 0;
            }
            return card.getCurrentLife(game);
        }
        /// <summary>
        /// 返回卡牌是否拥有标签
        /// </summary>
        [return: ActionNodeParam("值", false, false, false)]
        [THHActionMethod(102033, "卡牌", "卡牌拥有标签")]
        public static bool cardHasTag(CardEngine game, [ActionNodeParam("卡牌", false, false, false)] Card card, [ActionNodeParam("标签", false, false, false)] CardTagName tag)
        {
            // A null card, or a tag that is null when cast to NodeConstProxyString, answers false
            // without consulting the card; both operands go through the same cast, so the
            // comparison uses one type.
            if (card == null || (NodeConstProxyString)tag == (NodeConstProxyString)null)
            {
                return false;
            }
            return card.hasTag(game, tag);
        }
        /// <summary>
        /// 获取卡牌的tags
        /// </summary>
        [return: ActionNodeParam("标签列表", false, false, false)]
        [THHActionMethod(102034, "卡牌", "获取卡牌标签列表")]
        public static string[] getCardTagList(CardEngine game, [ActionNodeParam("卡牌", false, false, false)] Card card)
        {
            // A null card gives an empty array from Array.Empty rather than null, so callers can
            // iterate the result without a null check.
            if (card == null)
            {
                return Array.Empty<string>();
            }
            return card.getTags(game);
        }
        /// <summary>
        /// 丢弃卡牌
        /// </summary>
        [ObsoletedKeyMethod(202002, "卡牌", "丢弃卡牌")]
        [return: ActionNodeParam("抽牌事件", false, false, false)]
        [EventNode(new Type[]
        {
            typeof(DiscardEventDefine)
        }), Obsolete]
        public static Task<EventArg[]> discardObsoleteMass(CardEngine game, [ActionNodeParam("手牌", false, false, false)] Card[] hands)
        {
            // A null hand array returns a null Task rather than a completed one; otherwise the
            // array extension discardObsoleteMass returns the discard events as an EventArg array.
            if (hands == null)
            {
                return null;
            }
            return hands.discardObsoleteMass(game);
        }
        /// <summary>
        /// 群体弃牌
        /// </summary>
        [return: NodeParamEventType(typeof(MassDiscardEventDefine))]
        [THHActionMethod(202038, "卡牌", "丢弃卡牌")]
        [return: ActionNodeParam("群体弃牌事件", false, false, false)]
        [EventNode(new Type[]
        {
            typeof(MassDiscardEventDefine)
        })]
        public static Task<EventArg> discard(CardEngine game, [ActionNodeParam("手牌", false, false, false)] Card[] hands)
        {
            // Same null rule as discardObsoleteMass, but the array extension discard returns a
            // single EventArg, declared by NodeParamEventType as a MassDiscardEventDefine event.
            if (hands == null)
            {
                return null;
            }
            return hands.discard(game);
        }
        /// <summary>
        /// 玩家获得护甲
        /// </summary>
        [ObsoletedKeyMethod(202019, "卡牌", "增加固定数量护甲")]
        [EventNode(new Type[]
        {
            typeof(SetArmorEventDefine)
        })]
        [Obsolete]
        public static async Task addArmorToTarget(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("玩家", false, false, false)] Player player, [ActionNodeParam("护甲改变事件", false, false, true)][NodeParamEventType(typeof(SetArmorEventDefine))] EventArg outEvent)
        {
            // With no player, the output pin "outEvent" is still written, with null, and no armor
            // changes; the string passed to setOutParam matches the outEvent parameter's name.
            if (player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // Armor goes to the player's master card obtained through getMaster, not to the Player
            // object itself; gainArmor yields the armor-change event.
            outEvent = await player.getMaster().gainArmor(game, count);
            // Assigning the parameter alone would not reach the graph, since it is passed by
            // value; setOutParam publishes the awaited event to the flow for this node.
            setOutParam(flow, node, "outEvent", outEvent);
        }
        /// <summary>
        /// 增加护甲
        /// </summary>
        [ObsoletedKeyMethod(202018, "卡牌", "增加护甲")]
        [EventNode(new Type[]
        {
            typeof(SetArmorEventDefine)
        })]
        public static async Task addAmountOfArmorToTarget(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家", false, false, false)] Player player, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("护甲改变事件", false, false, true)][NodeParamEventType(typeof(SetArmorEventDefine))] EventArg outEvent)
        {
            // Same body as addArmorToTarget; only the parameter order differs, with player before
            // count.
            if (player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            outEvent = await player.getMaster().gainArmor(game, count);
            setOutParam(flow, node, "outEvent", outEvent);
        }
        /// <summary>
        /// 失去护甲
        /// </summary>
        [ObsoletedKeyMethod(202020, "卡牌", "失去护甲")]
        [EventNode(new Type[]
        {
            typeof(SetArmorEventDefine)
        })]
        public static async Task loseArmor(CardEngine game, Flow flow, ActionNode node, [ActionNodeParam("玩家", false, false, false)] Player player, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("护甲改变事件", false, false, true)][NodeParamEventType(typeof(SetArmorEventDefine))] EventArg outEvent)
        {
            // Mirror of addAmountOfArmorToTarget: a null player writes null to outEvent and
            // returns before any armor is touched.
            if (player == null)
            {
                setOutParam(flow, node, "outEvent", null);
                return;
            }
            // loseArmor on the master card produces the event; how a count larger than the current
            // armor is handled is decided inside that method.
            outEvent = await player.getMaster().loseArmor(game, count);
            setOutParam(flow, node, "outEvent", outEvent);
        }
        /// <summary>
        /// 获取Buff作用了卡牌中的属性名
        /// </summary>
        [ObsoletedKeyMethod(102009, "卡牌", "获取唯一属性名")]
        [return: ActionNodeParam("属性名称", false, false, false)]
        public static string getUniquePropName(IBuff buff, [ActionNodeParam("属性名称", false, false, false)] string propName)
        {
            // With a buff, its instanceID text is prefixed, so buff 7 and propName "atk" give
            // "7atk", keeping one buff's property distinct from another's; a null buff returns
            // propName unchanged.
            if (buff != null)
            {
                propName = buff.instanceID.ToString() + propName;
            }
            return propName;
        }
        /// <summary>
        /// 获取卡牌的拥有者
        /// </summary>
        [ObsoletedKeyMethod(102010, "卡牌", "获取卡牌拥有者", new string[]
        {
            "GetOwner"
        })]
        [return: ActionNodeParam("玩家", false, false, false)]
        public static Player getOwner([ActionNodeParam("卡牌", false, false, false)] Card card)
        {
            // Needs no game argument: owner is read directly from the card, and a null card gives
            // a null player.
            if (card == null)
            {
                return null;
            }
            return card.owner;
        }
        /// <summary>
        /// 获取卡牌法术伤害
        /// </summary>
        [return: ActionNodeParam("值", false, false, false)]
        [ObsoletedKeyMethod(102011, "卡牌", "获取卡牌法术伤害")]
        public static int getCardSpellDamage(CardEngine game, [ActionNodeParam("卡牌", false, false, false)] Card card)
        {
            // A null card yields 0; otherwise the result is the card's own spell damage value from
            // getSpellDamage(game).
            if (card == null)
            {
                return 0;
            }
            return card.getSpellDamage(game);
        }
        /// <summary>
        /// 是否为法术牌
        /// </summary>
        [return: ActionNodeParam("值", false, false, false)]
        [ObsoletedKeyMethod(-14, "卡牌", "是否为法术牌", new string[]
        {
            "IsSpell"
        })]
        [Obsolete]
        public static bool isSpell([ActionNodeParam("卡牌", false, false, false)] Card card)
        {
            // A null card is not a spell; the test is a case-sensitive ordinal string match of
            // define.type against "Spell".
            if (card == null)
            {
                return false;
            }
            return card.define.type == "Spell";
        }
        /// <summary>
        /// 造成伤害
        /// </summary>
        [Obsolete]
        [ObsoletedKeyMethod(202001, "卡牌", "造成伤害", new string[]
        {
            "Damage"
        })]
        public static Task damage([ActionNodeParam("卡牌", false, false, false)] this Card card, CardEngine game, [ActionNodeParam("伤害源", false, false, false)] Card source, [ActionNodeParam("伤害", false, false, false)] int value)
        {
            // Extension form on Card: a null card returns a null Task, and a single card is
            // wrapped in a one-element array so it can go through THHCard.damage.
            if (card == null)
            {
                return null;
            }
            return THHCard.damage(new Card[] { card }, game, source, value);
        }
        /// <summary>
        /// 造成伤害或法伤
        /// </summary>
        [Obsolete]
        [THHActionMethod(202008, "卡牌", "造成伤害或法伤（过时）", new string[]
        {
            "造成伤害或法伤"
        })]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealDamageOrSpellDamageObsolete(CardEngine game, Card card, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype, [ActionNodeParam("+", false, false, false)] int damage2)
        {
            // A null target array returns a null Task; an empty array is still passed on to
            // damageObsolete.
            if (targets == null)
            {
                return null;
            }
            // Unlike the mass nodes below, a missing damage source falls back to the node's own
            // card, so the spell adjustment still has an owner to read.
            Card card2 = damageSource ?? card;
            // The "+" input is simply added: damage 3 and damage2 2 give 5 before any spell
            // adjustment.
            int spellDamage = damage + damage2;
            // Only when the spell flag is set does the total pass through the source owner's
            // getSpellDamage, which also receives the source card.
            if (damagetype)
            {
                spellDamage = card2.owner.getSpellDamage(game, spellDamage, card2);
            }
            // The whole target array and the final amount go to damageObsolete, which returns the
            // events as an array.
            return targets.damageObsolete(game, card2, spellDamage);
        }
        /// <summary>
        /// 随机分配
        /// </summary>
        [Obsolete]
        [THHActionMethod(202009, "卡牌", "造成伤害或法伤并分配给目标（过时）", new string[]
        {
            "造成伤害或法伤并分配给目标"
        })]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealDamageOrSpellDamageSplitToTargetsObsolete(CardEngine game, Card card, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype, [ActionNodeParam("+", false, false, false)] int damage2)
        {
            // Unlike its siblings, a null target array here yields a completed task holding an
            // empty array, so awaiting it gives no events.
            if (targets == null)
            {
                return Task.FromResult(Array.Empty<EventArg>());
            }
            Card card2 = damageSource ?? card;
            int spellDamage = damage + damage2;
            if (damagetype)
            {
                spellDamage = card2.owner.getSpellDamage(game, spellDamage, card2);
            }
            // damageByRandomObsolete receives the total once; the split among the targets is done
            // inside that method.
            return targets.damageByRandomObsolete(game, card2, spellDamage);
        }
        /// <summary>
        /// 随机目标造成伤害
        /// </summary>
        [Obsolete]
        [THHActionMethod(202010, "卡牌", "对固定数量的随机目标造成伤害或法伤（过时）", new string[]
        {
            "对固定数量的随机目标造成伤害或法伤"
        })]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealDamageOrSpellDamageToSpecificNumberOfTargetsObsolete(CardEngine game, Card card, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype, [ActionNodeParam("+", false, false, false)] int count2, [ActionNodeParam("+", false, false, false)] int damage2)
        {
            // Null targets give a null Task, unlike the split node above.
            if (targets == null)
            {
                return null;
            }
            Card card2 = damageSource ?? card;
            int spellDamage = damage + damage2;
            if (damagetype)
            {
                spellDamage = card2.owner.getSpellDamage(game, spellDamage, card2);
            }
            // Two sums are formed here: count 2 plus count2 1 asks for 3 random targets, and
            // damage 3 plus damage2 0 is the amount before any spell adjustment.
            return targets.damageByRandomCountObsolete(game, card2, spellDamage, count + count2);
        }
        #region New群体
        /// <summary>
        /// 造成伤害或法伤
        /// </summary>
        [ObsoletedKeyMethod(202034, "卡牌", "造成伤害或法伤")]
        [EventNode(new Type[]
        {
            typeof(DamageEventDefine)
        }), Obsolete]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealDamageOrSpellDamageObsoleteMass(CardEngine game, Card card, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype, [ActionNodeParam("+", false, false, false)] int damage2)
        {
            if (targets == null)
            {
                return null;
            }
            int spellDamage = damage + damage2;
            // There is no fallback to the node's card: with a null damageSource the spell flag is
            // ignored, so damage 3 plus damage2 1 stays 4 even when damagetype is true.
            if (damagetype && damageSource != null)
            {
                spellDamage = damageSource.owner.getSpellDamage(game, spellDamage, damageSource);
            }
            // damageSource is forwarded as given, even when null.
            return targets.damageObsolete(game, damageSource, spellDamage);
        }
        /// <summary>
        /// 群体伤害
        /// </summary>
        [return: NodeParamEventType(typeof(MassDamageEventDefine))]
        [return: ActionNodeParam("群体伤害事件", false, false, false)]
        [THHActionMethod(202041, "卡牌", "造成伤害或法伤")]
        [EventNode(new Type[]
        {
            typeof(MassDamageEventDefine)
        })]
        public static Task<EventArg> dealDamageOrSpellDamage(CardEngine game, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("+", false, false, false)] int damage2, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype)
        {
            // This node takes no card parameter, and its addend comes right after damage in the
            // parameter list.
            if (targets == null)
            {
                return null;
            }
            int spellDamage = damage + damage2;
            // Spell adjustment needs both the flag and a source, since it is read from
            // damageSource.owner; with damage 2, damage2 3, the flag set and a source present, 5
            // goes to getSpellDamage together with the source card.
            if (damagetype && damageSource != null)
            {
                spellDamage = damageSource.owner.getSpellDamage(game, spellDamage, damageSource);
            }
            // Returns one EventArg, declared as MassDamageEventDefine, instead of the EventArg
            // array of the obsolete nodes.
            return targets.damage(game, damageSource, spellDamage);
        }
        /// <summary>
        /// Obsolete split node with the same no-fallback rule for damageSource as
        /// dealDamageOrSpellDamageObsoleteMass; a null target array yields a completed task holding
        /// an empty array.
        /// </summary>
        [ObsoletedKeyMethod(202035, "卡牌", "造成伤害或法伤并分配给目标")]
        [EventNode(new Type[]
        {
            typeof(DamageEventDefine)
        }), Obsolete]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealDamageOrSpellDamageSplitToTargetsObsoleteMass(CardEngine game, Card card, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype, [ActionNodeParam("+", false, false, false)] int damage2)
        {
            if (targets == null)
            {
                return Task.FromResult(Array.Empty<EventArg>());
            }
            int spellDamage = damage + damage2;
            if (damagetype && damageSource != null)
            {
                spellDamage = damageSource.owner.getSpellDamage(game, spellDamage, damageSource);
            }
            // The adjusted total goes whole to damageByRandomObsolete, with the source as given.
            return targets.damageByRandomObsolete(game, damageSource, spellDamage);
        }
        /// <summary>
        /// Split node returning one SplitDamageEventDefine event; a null target array yields a
        /// completed task holding null rather than a null Task.
        /// </summary>
        [THHActionMethod(202042, "卡牌", "造成伤害或法伤并分配给目标")]
        [EventNode(new Type[]
        {
            typeof(SplitDamageEventDefine)
        })]
        [return: ActionNodeParam("分配伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(SplitDamageEventDefine))]
        public static Task<EventArg> dealDamageOrSpellDamageSplitToTargets(CardEngine game, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("+", false, false, false)] int damage2, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype)
        {
            if (targets == null)
            {
                // The cast to EventArg gives Task<EventArg>, matching the return type; a bare null
                // literal would leave the type argument of FromResult impossible to infer.
                return Task.FromResult((EventArg)null);
            }
            int spellDamage = damage + damage2;
            if (damagetype && damageSource != null)
            {
                spellDamage = damageSource.owner.getSpellDamage(game, spellDamage, damageSource);
            }
            // damageByRandom takes the whole total and returns a single event for the split.
            return targets.damageByRandom(game, damageSource, spellDamage);
        }
        /// <summary>
        /// Obsolete random-count node; damageSource is not replaced by the card, and the target
        /// count is count plus count2.
        /// </summary>
        [ObsoletedKeyMethod(202036, "卡牌", "对固定数量的随机目标造成伤害或法伤")]
        [EventNode(new Type[]
        {
            typeof(DamageEventDefine)
        }), Obsolete]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealDamageOrSpellDamageToSpecificNumberOfTargetsObsoleteMass(CardEngine game, Card card, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype, [ActionNodeParam("+", false, false, false)] int count2, [ActionNodeParam("+", false, false, false)] int damage2)
        {
            if (targets == null)
            {
                return null;
            }
            int spellDamage = damage + damage2;
            if (damagetype && damageSource != null)
            {
                spellDamage = damageSource.owner.getSpellDamage(game, spellDamage, damageSource);
            }
            // count + count2 is computed inline, so 1 plus 2 asks damageByRandomCountObsolete for
            // 3 targets.
            return targets.damageByRandomCountObsolete(game, damageSource, spellDamage, count + count2);
        }
        /// <summary>
        /// Random-count node whose parameters are grouped as count, count2, damage, damage2,
        /// returning one MassDamageEventDefine event.
        /// </summary>
        [THHActionMethod(202043, "卡牌", "对固定数量的随机目标造成伤害或法伤")]
        [EventNode(new Type[]
        {
            typeof(MassDamageEventDefine)
        })]
        [return: ActionNodeParam("群体伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(MassDamageEventDefine))]
        public static Task<EventArg> dealDamageOrSpellDamageToSpecificNumberOfTargets(CardEngine game, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("+", false, false, false)] int count2, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("+", false, false, false)] int damage2, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets, [ActionNodeParam("伤害源", false, false, false)] Card damageSource, [ActionNodeParam("是否为法术伤害", false, false, false)] bool damagetype)
        {
            if (targets == null)
            {
                return null;
            }
            // For example, count 2, count2 0, damage 1, damage2 1 with the spell flag off gives 2
            // damage to 2 randomly chosen targets.
            int spellDamage = damage + damage2;
            if (damagetype && damageSource != null)
            {
                spellDamage = damageSource.owner.getSpellDamage(game, spellDamage, damageSource);
            }
            return targets.damageByRandomCount(game, damageSource, spellDamage, count + count2);
        }
        #endregion
        /// <summary>
        /// 对目标造成法术伤害
        /// </summary>
        [Obsolete]
        [ObsoletedKeyMethod(-4, "卡牌", "对目标造成固定法术伤害")]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealSpecificSpellDamageToTargets(CardEngine game, Card card, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets)
        {
            // Always spell damage: the base amount passes through card.owner.getSpellDamage with
            // no source-card argument, and there is no addend or separate source input.
            if (targets == null)
            {
                return null;
            }
            // The node's own card is used as the damage source here.
            return targets.damageObsolete(game, card, card.owner.getSpellDamage(game, damage));
        }
        /// <summary>
        /// 对目标造成法术伤害
        /// </summary>
        [Obsolete]
        [ObsoletedKeyMethod(202011, "卡牌", "造成法术伤害")]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealSpellDamageToTargets(CardEngine game, Card card, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets)
        {
            // Same body as dealSpecificSpellDamageToTargets under a different key and label.
            if (targets == null)
            {
                return null;
            }
            return targets.damageObsolete(game, card, card.owner.getSpellDamage(game, damage));
        }
        /// <summary>
        /// 造成法术伤害并随机分配
        /// </summary>
        [Obsolete]
        [ObsoletedKeyMethod(202012, "卡牌", "造成固定法术伤害并分配给随机目标")]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealSpecificSpellDamageToRandomTargets(CardEngine game, Card card, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets)
        {
            // Spell-adjusted like the two nodes above, then the total goes to
            // damageByRandomObsolete with the node's card as source.
            if (targets == null)
            {
                return null;
            }
            return targets.damageByRandomObsolete(game, card, card.owner.getSpellDamage(game, damage));
        }
        /// <summary>
        /// 对随机目标造成伤害
        /// </summary>
        [Obsolete]
        [ObsoletedKeyMethod(-2, "卡牌", "对固定数量的随机目标造成固定伤害")]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealSpecificDamageToSpecificNumberOfRandomTarget(CardEngine game, Card card, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets)
        {
            // Plain damage with no spell adjustment: damage and count go straight to
            // damageByRandomCountObsolete.
            if (targets == null)
            {
                return null;
            }
            return targets.damageByRandomCountObsolete(game, card, damage, count);
        }
        /// <summary>
        /// 对随机目标造成法术伤害
        /// </summary>
        [Obsolete]
        [ObsoletedKeyMethod(-3, "卡牌", "对固定数量的随机目标造成固定法术伤害")]
        [return: ActionNodeParam("伤害事件", false, false, false)]
        [return: NodeParamEventType(typeof(DamageEventDefine))]
        public static Task<EventArg[]> dealSpecificSpellDamageToSpecificNumberOfRandomTarget(CardEngine game, Card card, [ActionNodeParam("数量", false, false, false)] int count, [ActionNodeParam("伤害", false, false, false)] int damage, [ActionNodeParam("目标卡牌", false, false, false)] Card[] targets)
        {
            // Spell-adjusted counterpart of the previous node: only the damage passes through
            // getSpellDamage, while count is used as given.
            if (targets == null)
            {
                return null;
            }
            return targets.damageByRandomCountObsolete(game, card, card.owner.getSpellDamage(game, damage), count);
        }
    }
}
