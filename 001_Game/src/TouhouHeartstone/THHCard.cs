/*
 * Applies the card game's rules on top of CardEngine: it sorts cards by define type, reads stats
 * from card properties, decides whether a card can be used, targeted or attack, and carries out
 * use, attack, damage, heal, buffs and pile moves. Nearly every change is wrapped in game.doEvent
 * with its own event define, and the action reads its inputs back from the event argument. Mass
 * operations open one outer event and raise a per-card event inside it for each non-null card.
 * Every pile change, including use, takeControl and the mass moves, goes through
 * moveCardFromPileToPile, which sets up or clears field-only properties and updates who can see
 * the card. The Obsolete variants raise the per-card events with no outer event and return each
 * per-card argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about cards: their kinds, their stats, their keywords and what can be done
    /// with them. Also callable as extension methods.
    /// </summary>
    public static class THHCard
    {
        #region Kinds
        public static Player getOwner(this ICardData card)
        {
            return card.owner;
        }
        public static bool isServant(this ICardData card)
        {
            return isOfType(card, "Servant");
        }
        public static bool isSpell(this ICardData card)
        {
            return isOfType(card, "Spell");
        }
        public static bool isMaster(this ICardData card)
        {
            return isOfType(card, "Master");
        }
        public static bool isSkill(this ICardData card)
        {
            return isOfType(card, "Skill");
        }
        public static bool isItem(this ICardData card)
        {
            return isOfType(card, "Item");
        }
        /// <summary>
        /// A null card or define gives null here, which never equals the type names passed by the
        /// callers, so such a card belongs to no kind.
        /// </summary>
        static bool isOfType(ICardData card, string type)
        {
            return card?.define?.type == type;
        }
        /// <summary>
        /// A trap is judged by the card's effects, including those its buffs bring, not by its
        /// define type.
        /// </summary>
        public static bool isTrap(this ICardData card, CardEngine game)
        {
            return EffectHelper.hasTrap(getEffects(card, game).Select(p => p.effect));
        }
        /// <summary>
        /// The effects of the card's define (unless it is silenced) and of its buffs.
        /// </summary>
        static IEnumerable<BuffEffectPair> getEffects(ICardData card, CardEngine game)
        {
            // A live Card delegates to the engine's getEffectPairs, so the silence rule described
            // above is applied explicitly only for snapshots.
            if (card is Card c)
                return c.getEffectPairs(game);
            if (card is CardSnapshot snapshot)
            {
                // Each buff's effects are paired with that buff. Define effects get a null buff,
                // go in front, and are dropped while the snapshot is silenced.
                var pairs = snapshot.getBuffs().SelectMany(b => b.getEffects().Select(e => new BuffEffectPair(b, e)));
                if (!isSilenced(snapshot, game))
                    pairs = (snapshot.define?.getEffects() ?? new Effect[0]).Select(e => new BuffEffectPair(null, e)).Concat(pairs);
                return pairs;
            }
            // Any other kind of ICardData has no effects, so it is never a trap and has no
            // battlecry or deathrattle.
            return Enumerable.Empty<BuffEffectPair>();
        }
        #endregion

        #region Stats
        public const string PROP_CURRENT_LIFE = "currentLife";
        public const string PROP_ARMOR = "armor";
        public const string PROP_SILENCE = "silence";
        public const string PROP_IS_READY = "isReady";
        public const string PROP_ATTACK_TIMES = "attackTimes";
        public const string PROP_IS_DEAD = "isDead";
        public const string PROP_HAS_STEALTH = "hasStealth";
        public const string PROP_HAS_SHIELD = "hasShield";
        public const string PROP_IS_FROZEN = "isFrozen";
        public const string PROP_IS_USED = "isUsed";
        public const string PROP_CHARGE_LEVEL = "chargeLevel";
        /// <summary>
        /// The runtime state a card loses when it leaves the field.
        /// </summary>
        static readonly string[] FIELD_PROPS = { PROP_CURRENT_LIFE, PROP_IS_READY, PROP_ATTACK_TIMES, PROP_IS_DEAD, PROP_HAS_STEALTH, PROP_HAS_SHIELD, PROP_IS_FROZEN };
        /// <summary>
        /// Clamped at zero, so cost reductions below nothing make the card free: a property of -2
        /// reads as 0.
        /// </summary>
        public static int getCost(this ICardData card, CardEngine game)
        {
            return Math.Max(0, card.getProp<int>(game, CardDefineHelper.PROP_COST));
        }
        /// <summary>
        /// A master's attack includes the attack of its player's item.
        /// </summary>
        public static int getAttack(this ICardData card, CardEngine game)
        {
            // Example: a master with attack 1 whose player holds an item card with attack 3
            // attacks for 4. Without an item Card only the master's own value counts.
            int attack = card.getProp<int>(game, CardDefineHelper.PROP_ATTACK);
            if (card.isMaster() && card.owner?.getItem() is Card item)
                attack += item.getProp<int>(game, CardDefineHelper.PROP_ATTACK);
            // The clamp covers negative totals, so a -2 attack reads as 0 and canAttack rejects
            // the card.
            return Math.Max(0, attack);
        }
        /// <summary>
        /// The maximum life.
        /// </summary>
        public static int getLife(this ICardData card, CardEngine game)
        {
            return card.getProp<int>(game, CardDefineHelper.PROP_LIFE);
        }
        public static int getCurrentLife(this ICardData card, CardEngine game)
        {
            // Current life is an int only while the field has set it. Off the field it is null,
            // and the maximum life stands in, so a hand card with life 5 reads 5.
            return card.getProp<object>(game, PROP_CURRENT_LIFE) is int life ? life : getLife(card, game);
        }
        public static int getArmor(this ICardData card, CardEngine game)
        {
            return card.getProp<int>(game, PROP_ARMOR);
        }
        public static int getSpellDamage(this ICardData card, CardEngine game)
        {
            return card.getProp<int>(game, CardDefineHelper.PROP_SPELL_DAMAGE);
        }
        public static int getChargedLevel(this ICardData card, CardEngine game)
        {
            return card.getProp<int>(game, PROP_CHARGE_LEVEL);
        }
        public static bool isCharged(this ICardData card, CardEngine game)
        {
            // Any level above zero counts as charged.
            return getChargedLevel(card, game) > 0;
        }
        public static int getAttackTimes(this Card card, CardEngine game)
        {
            return card.getProp<int>(game, PROP_ATTACK_TIMES);
        }
        public static bool isUsed(this Card card, CardEngine game)
        {
            return card.getProp<bool>(game, PROP_IS_USED);
        }
        public static bool isSilenced(this ICardData card, CardEngine game)
        {
            return card.getProp<bool>(game, PROP_SILENCE);
        }
        /// <summary>
        /// Dead by its life (a character or item with no life left) or killed (marked to destroy).
        /// </summary>
        public static bool isDead(this Card card, CardEngine game, bool checkHealth, bool checkKilled)
        {
            // The kill flag is checked first when asked for, because kill only sets this flag and
            // leaves life untouched.
            if (checkKilled && card.getProp<bool>(game, PROP_IS_DEAD))
                return true;
            // Only servants, masters and items die by life; for an item this is its durability,
            // which forceAttack lowers by one for each attack its master makes.
            return checkHealth && (card.isServant() || card.isMaster() || card.isItem()) && getCurrentLife(card, game) <= 0;
        }
        /// <summary>
        /// Sets the card's property through a property change event.
        /// </summary>
        public static Task<EventArg> setProp(this Card card, CardEngine game, string propName, object value)
        {
            // The applied name and value are read back from the event argument, not from the
            // parameters.
            return game.doEvent<CardPropChangeEventDefine>(arg =>
            {
                card.setPropValue(game, arg.getVar<string>(CardPropChangeEventDefine.VAR_PROP_NAME), arg.getVar(CardPropChangeEventDefine.VAR_VALUE));
                return Task.CompletedTask;
            }, (CardPropChangeEventDefine.VAR_CARD, card), (CardPropChangeEventDefine.VAR_PROP_NAME, propName), (CardPropChangeEventDefine.VAR_VALUE, value));
        }
        public static Task<EventArg> setUsed(this Card card, CardEngine game, bool value)
        {
            return setProp(card, game, PROP_IS_USED, value);
        }
        public static Task<EventArg> setAttackTimes(this Card card, CardEngine game, int value)
        {
            return setProp(card, game, PROP_ATTACK_TIMES, value);
        }
        public static Task<EventArg> setChargeLevel(this Card card, CardEngine game, int level)
        {
            // The old level is captured before the event runs, and the applied level is read back
            // from the argument.
            return game.doEvent<BeChargedEventDefine>(arg =>
            {
                card.setPropValue(game, PROP_CHARGE_LEVEL, arg.getVar<int>(BeChargedEventDefine.VAR_VALUE));
                return Task.CompletedTask;
            }, (BeChargedEventDefine.VAR_CARD, card), (BeChargedEventDefine.VAR_OLD_VALUE, getChargedLevel(card, game)), (BeChargedEventDefine.VAR_VALUE, level));
        }
        public static Task<EventArg> gainArmor(this Card card, CardEngine game, int count)
        {
            // There is no clamp here; setArmor keeps the stored armor at zero or more.
            return setArmor(card, game, getArmor(card, game) + count);
        }
        public static Task<EventArg> loseArmor(this Card card, CardEngine game, int count)
        {
            // Armor 2 losing 5 becomes 0, not -3.
            return setArmor(card, game, Math.Max(0, getArmor(card, game) - count));
        }
        static Task<EventArg> setArmor(Card card, CardEngine game, int value)
        {
            return game.doEvent<SetArmorEventDefine>(arg =>
            {
                // Clamped again because the value read back from the argument may be negative.
                card.setPropValue(game, PROP_ARMOR, Math.Max(0, arg.getVar<int>(SetArmorEventDefine.VAR_VALUE)));
                return Task.CompletedTask;
            }, (SetArmorEventDefine.VAR_CARD, card), (SetArmorEventDefine.VAR_OLD_VALUE, getArmor(card, game)), (SetArmorEventDefine.VAR_VALUE, value));
        }
        #endregion

        #region Tags and keywords
        public static string[] getTags(this ICardData card, CardEngine game)
        {
            // A card with no tags property gets an empty array, so hasTag is simply false.
            return card.getProp<string[]>(game, CardDefineHelper.PROP_TAGS) ?? new string[0];
        }
        public static bool hasTag(this ICardData card, CardEngine game, string tag)
        {
            return getTags(card, game).Contains(tag);
        }
        public static bool hasKeyword(this ICardData card, CardEngine game, string keyword)
        {
            return (card.getProp<string[]>(game, CardDefineHelper.PROP_KEYWORDS) ?? new string[0]).Contains(keyword);
        }
        static bool hasStealth(Card card, CardEngine game)
        {
            // Stealth is either the runtime flag, which is set on entering the field and cleared
            // by attacking or silence, or the permanent keyword, which this code never removes.
            return card.getProp<bool>(game, PROP_HAS_STEALTH) || hasKeyword(card, game, "permanentStealth");
        }
        static bool isFrozen(Card card, CardEngine game)
        {
            // The runtime flag comes from shackle and is cleared by silence or by leaving the
            // field; the keywords hold as long as the card has them.
            return card.getProp<bool>(game, PROP_IS_FROZEN) || hasKeyword(card, game, "frozen") || hasKeyword(card, game, "permanentFrozen");
        }
        #endregion

        #region Skill of a master
        /// <summary>
        /// The reference of the skill a master card define brings. Not an extension method: the
        /// engine's CardDefineHelper has the extension of the same name.
        /// </summary>
        public static DefineReference getSkillRef(CardDefine define)
        {
            // Forwards to the engine helper so callers in this namespace can reach it without the
            // extension-name clash.
            return CardDefineHelper.getSkillRef(define);
        }
        public static void setSkillRef(CardDefine define, DefineReference skillRef)
        {
            CardDefineHelper.setSkillRef(define, skillRef);
        }
        #endregion

        #region Effects and targets
        public static bool hasBattlecry(this ICardData card, CardEngine game)
        {
            return EffectHelper.hasBattlecry(getEffects(card, game).Select(p => p.effect));
        }
        public static bool hasDeathRattle(this ICardData card, CardEngine game)
        {
            return EffectHelper.hasDeathRattles(getEffects(card, game).Select(p => p.effect));
        }
        static BuffEffectPair[] getTargetActiveEffects(Card card, CardEngine game)
        {
            // An effect counts as targeted when it is a GeneratedActiveEffect with at least one
            // target checker; the number of checkers is the number of targets it takes.
            return getEffects(card, game).Where(p => p.effect is GeneratedActiveEffect active && active.targetCheckers?.Count > 0).ToArray();
        }
        /// <summary>
        /// The active effects of the card and its buffs that need targets and have some.
        /// </summary>
        public static BuffEffectPair[] getFullTargetActiveEffects(this Card card, CardEngine game)
        {
            // Each effect is tested on its own, so an effect is kept only if it has at least one
            // legal first target after the targeting rules.
            return getTargetActiveEffects(card, game).Where(p => getAvaliableTargets(card, game, new[] { p }).Length > 0).ToArray();
        }
        public static bool hasFullTargetActiveEffect(this Card card, CardEngine game)
        {
            return getFullTargetActiveEffects(card, game).Length > 0;
        }
        /// <summary>
        /// Whether using the card asks for targets.
        /// </summary>
        public static bool isNeedTarget(this Card card, CardEngine game)
        {
            // This is true even when no legal target exists; isUsable pairs it with
            // hasFullTargetActiveEffect to catch that case.
            return getTargetActiveEffects(card, game).Length > 0;
        }
        /// <summary>
        /// The effects that still accept more targets after the selected ones.
        /// </summary>
        public static BuffEffectPair[] filterTargetEffects(this Card card, CardEngine game, IEnumerable<BuffEffectPair> effects, Card[] selectedTargets)
        {
            // An effect with N checkers keeps accepting targets while fewer than N are selected.
            // With 2 checkers and 1 selected it stays; with 2 selected it is dropped. Null effects
            // give an empty result.
            int count = selectedTargets?.Length ?? 0;
            return (effects ?? Enumerable.Empty<BuffEffectPair>())
                .Where(p => p.effect is GeneratedActiveEffect active && active.targetCheckers?.Count > count).ToArray();
        }
        /// <summary>
        /// The cards the effects accept as the next target, less the ones the rules keep from being
        /// targeted: stealthy or immune enemies, and elusive cards for spells and skills.
        /// </summary>
        public static Card[] getAvaliableTargets(this Card card, CardEngine game, IEnumerable<BuffEffectPair> effects, Card[] selectedTargets = null)
        {
            selectedTargets ??= new Card[0];
            // Candidates from every still-open effect are merged, duplicates removed, and then
            // filtered by the targeting rules.
            return filterTargetEffects(card, game, effects, selectedTargets)
                .SelectMany(p => EffectHelper.getAvaliableTargets(p.effect, game, card, p.buff, selectedTargets))
                .Distinct().Where(t => canBeTargeted(card, game, t)).ToArray();
        }
        static bool canBeTargeted(Card card, CardEngine game, Card target)
        {
            // Ownership is compared directly, so a player's own stealthy or immune cards remain
            // targetable.
            bool enemy = target.owner != card.owner;
            if (enemy && (hasStealth(target, game) || hasKeyword(target, game, "immunity")))
                return false;
            // Elusive blocks spells and skills whatever the owner is; servants and other cards can
            // still target it.
            if ((card.isSpell() || card.isSkill()) && hasKeyword(target, game, "elusive"))
                return false;
            return true;
        }
        public static bool isValidTargetForEffects(this Card card, CardEngine game, IEnumerable<BuffEffectPair> effects, Card target, out string error, Card[] selectedTargets = null)
        {
            error = null;
            // A null target is never valid, even when no effect needs one.
            if (target != null && getAvaliableTargets(card, game, effects, selectedTargets).Contains(target))
                return true;
            // The number of targets already selected is the index of the checker that applies
            // next.
            int index = selectedTargets?.Length ?? 0;
            // The first open effect whose checker at that index has a non-empty tip gives the
            // error; otherwise a fixed default message is used.
            var checker = filterTargetEffects(card, game, effects, selectedTargets).Select(p => ((GeneratedActiveEffect)p.effect).targetCheckers[index])
                .FirstOrDefault(c => !string.IsNullOrEmpty(c.errorTip));
            error = checker?.errorTip ?? "无效的目标";
            return false;
        }
        public static async Task triggerActiveEffect(this Card card, CardEngine game, Card[] targets)
        {
            // The effect list is materialized before any trigger runs, so buffs added or removed
            // by a triggered effect do not change which effects fire in this pass. Each one goes
            // through EffectTriggerEventDefine.doEventIfValid.
            foreach (var pair in getEffects(card, game).Where(p => p.effect is GeneratedActiveEffect).ToArray())
                await EffectTriggerEventDefine.doEventIfValid(game, card, pair.buff, pair.effect, null, targets);
        }
        public static async Task triggerBattlecries(this Card card, CardEngine game, Card[] targets)
        {
            // Battlecries are generated effects tagged "played", taken from the define and buffs
            // alike.
            foreach (var pair in getEffects(card, game).Where(p => p.effect is GeneratedEffect e && e.hasTag("played")).ToArray())
                await EffectTriggerEventDefine.doEventIfValid(game, card, pair.buff, pair.effect, null, targets);
        }
        public static async Task triggerDeathRattles(this Card card, CardEngine game)
        {
            // Deathrattles are generated effects tagged "lastword" and receive no targets.
            foreach (var pair in getEffects(card, game).Where(p => p.effect is GeneratedEffect e && e.hasTag("lastword")).ToArray())
                await EffectTriggerEventDefine.doEventIfValid(game, card, pair.buff, pair.effect, null, null);
        }
        static async Task triggerDefineEffects(Card card, CardEngine game, CardDefine define, Func<Effect, bool> filter, Card[] targets)
        {
            // Only the given define's effects fire, with a null buff, whatever the card's own
            // define, buffs or silence.
            foreach (var effect in (define?.getEffects() ?? new Effect[0]).Where(filter).ToArray())
                await EffectTriggerEventDefine.doEventIfValid(game, card, null, effect, null, targets);
        }
        public static Task triggerCardDefineActiveEffect(this Card card, CardEngine game, CardDefine define, Card[] targets)
        {
            return triggerDefineEffects(card, game, define, e => e is GeneratedActiveEffect, targets);
        }
        public static Task triggerCardDefineBattlecries(this Card card, CardEngine game, CardDefine define, Card[] targets)
        {
            return triggerDefineEffects(card, game, define, e => e is GeneratedEffect g && g.hasTag("played"), targets);
        }
        public static Task triggerCardDefineDeathRattles(this Card card, CardEngine game, CardDefine define)
        {
            return triggerDefineEffects(card, game, define, e => e is GeneratedEffect g && g.hasTag("lastword"), null);
        }
        #endregion

        #region Usable and attack
        /// <summary>
        /// Whether the player can use the card from its hand (or its skill) now; info tells why not.
        /// </summary>
        public static bool isUsable(this Card card, CardEngine game, Player player, out string info)
        {
            // The checks run in order and the first failure sets info, so a card that is both
            // someone else's and too expensive reports only ownership.
            info = null;
            if (card.owner != player)
                info = "这不是你的卡牌";
            else if (card.pile != player.getHand() && card.pile != player.getSkill()?.pile)
                info = "无法使用这张卡牌";
            else if (hasKeyword(card, game, "unplayable"))
                info = "这张卡牌无法使用";
            else if (card.isSkill() && isUsed(card, game))
                info = "你已经使用过技能了";
            else if (getCost(card, game) > player.getGem())
                info = "你没有足够的灵力值";
            else if (card.isServant() && player.getField().isFull)
                info = "你的战场已经满了";
            else if ((card.isSpell() || card.isSkill()) && isNeedTarget(card, game) && !hasFullTargetActiveEffect(card, game))
                info = "没有可以选择的目标";
            else if (card.isSpell() && (isTrap(card, game) || hasKeyword(card, game, "mission")) &&
                (player.getHead().isFull || player.getHead().Any(c => c.define == card.define)))
                info = "无法使用更多相同的陷阱";
            // A null info means every check passed.
            return info == null;
        }
        /// <summary>
        /// Whether the character can attack now: on the field (or a master), with attack, not
        /// frozen, ready (or charge or rush) and with attacks left this turn.
        /// </summary>
        public static bool canAttack(this Card card, CardEngine game)
        {
            // A card with no owner is off the table and cannot attack.
            if (card?.owner == null)
                return false;
            // The master is checked by identity, because it is not in the field pile.
            bool onField = card.pile == card.owner.getField() || card == card.owner.getMaster();
            if (!onField || getAttack(card, game) <= 0 || isFrozen(card, game) || hasKeyword(card, game, "cantattack"))
                return false;
            // Windfury allows two attacks before the count blocks, other cards one; the count
            // starts at 0 when the card enters the field and rises in forceAttack.
            if (getAttackTimes(card, game) >= (hasKeyword(card, game, "windfury") ? 2 : 1))
                return false;
            // Masters need no readiness. Servants need the ready flag, which is false on entering
            // the field, or charge or rush.
            return card.isMaster() || card.getProp<bool>(game, PROP_IS_READY) || hasKeyword(card, game, "charge") || hasKeyword(card, game, "rush");
        }
        /// <summary>
        /// Whether the card may attack the target: an enemy character that is not stealthy or
        /// immune, a taunt one when the enemy has taunts, and no master for a rushing servant that
        /// entered this turn.
        /// </summary>
        public static bool isAttackable(this Card card, CardEngine game, Card target, out string error)
        {
            error = null;
            var enemy = target?.owner;
            // The target must belong to another player and be that player's master or a card on
            // that player's field.
            if (target == null || enemy == null || enemy == card.owner || (target != enemy.getMaster() && target.pile != enemy.getField()))
                error = "无法攻击这个目标";
            else if (hasStealth(target, game) || hasKeyword(target, game, "immunity"))
                error = "无法攻击这个目标";
            else if (!hasKeyword(target, game, "taunt") && enemy.getField().Any(c => hasKeyword(c, game, "taunt") && !hasStealth(c, game)))
                error = "你必须先攻击具有守卫的角色";
            else if (target.isMaster() && card.isServant() && !card.getProp<bool>(game, PROP_IS_READY) && !hasKeyword(card, game, "charge"))
                error = "具有速攻的仆从在入场的回合不能攻击英雄";
            return error == null;
        }
        /// <summary>
        /// Attacks the target, whether the card can attack or not: each deals its attack to the
        /// other, and a master's item loses a durability.
        /// </summary>
        public static Task<EventArg> forceAttack(this Card card, CardEngine game, Card target)
        {
            // The defender is read back from the argument, and a null one ends the attack before
            // any count or damage change.
            return game.doEvent<AttackEventDefine>(async arg =>
            {
                var defender = arg.getVar<Card>(AttackEventDefine.VAR_TARGET);
                if (defender == null)
                    return;
                // The attack is counted before damage, so it counts even if the attacker dies from
                // the counterattack.
                await setAttackTimes(card, game, getAttackTimes(card, game) + 1);
                // Attacking reveals a stealthy attacker.
                if (card.getProp<bool>(game, PROP_HAS_STEALTH))
                    await setProp(card, game, PROP_HAS_STEALTH, false);
                // Both values are read before any damage, so the counter uses the defender's
                // attack before it is hit. Items do not strike back. Example: a 3-attack servant
                // hitting a 2-attack one deals 3 and takes 2.
                int attack = getAttack(card, game), counter = defender.isItem() ? 0 : getAttack(defender, game);
                // Damage goes through the mass damage event with a single target, the same as any
                // other damage.
                await new[] { defender }.damage(game, card, attack);
                if (counter > 0)
                    await new[] { card }.damage(game, defender, counter);
                // Each attack by a master costs its item one durability, stored as the item's
                // current life.
                if (card.isMaster() && card.owner.getItem() is Card item)
                    await setProp(item, game, PROP_CURRENT_LIFE, getCurrentLife(item, game) - 1);
            }, (AttackEventDefine.VAR_CARD, card), (AttackEventDefine.VAR_TARGET, target));
        }
        #endregion

        #region Use
        /// <summary>
        /// The player uses the card: pays its cost, then a servant enters the field with its
        /// battlecries, a spell casts (a trap or mission goes to the delay area), a skill casts and
        /// an item is equipped.
        /// </summary>
        internal static Task<EventArg> use(CardEngine game, Player player, Card card, int position, Card[] targets)
        {
            // The cost is paid first, before any move or effect, and the kind of card picks the
            // single branch that runs.
            return game.doEvent<UseEventDefine>(async arg =>
            {
                // Targets and position are read back from the argument, and null targets become an
                // empty array.
                targets = arg.getVar<Card[]>(UseEventDefine.VAR_TARGETS) ?? new Card[0];
                await player.setGem(game, player.getGem() - getCost(card, game));
                if (card.isServant())
                {
                    // A servant enters the field at the chosen position, and its battlecries run
                    // only after the move.
                    await moveCardFromPileToPile(card, game, card.pile, player.getField(), arg.getVar<int>(UseEventDefine.VAR_POSITION));
                    await triggerBattlecries(card, game, targets);
                }
                else if (card.isSpell())
                {
                    if (isTrap(card, game) || hasKeyword(card, game, "mission"))
                    {
                        // Traps and missions go to the delay area and trigger nothing now.
                        await player.tryEnterHead(game, card.pile, card);
                        return;
                    }
                    // A spell sits in the warp pile while its effects resolve.
                    await moveCardFromPileToPile(card, game, card.pile, player.getWarp());
                    await triggerActiveEffect(card, game, targets);
                    // It goes to the grave only if no effect has moved it out of the warp pile.
                    if (card.pile == player.getWarp())
                        await moveCardFromPileToPile(card, game, card.pile, player.getGrave());
                }
                else if (card.isSkill())
                {
                    // The skill is marked used before its effects run; isUsable rejects a used
                    // skill.
                    await setUsed(card, game, true);
                    await triggerActiveEffect(card, game, targets);
                }
                else if (card.isItem())
                {
                    // An item is equipped through the player before its battlecries run.
                    await player.equip(game, card.pile, card);
                    await triggerBattlecries(card, game, targets);
                }
            }, (UseEventDefine.VAR_PLAYER, player), (UseEventDefine.VAR_CARD, card), (UseEventDefine.VAR_POSITION, position), (UseEventDefine.VAR_TARGETS, targets));
        }
        #endregion

        #region Field
        /// <summary>
        /// The cards beside the card on its field.
        /// </summary>
        public static Card[] getNearbyCards(this Card card)
        {
            // A card in no pile has no neighbours.
            var pile = card?.pile;
            if (pile == null)
                return new Card[0];
            int index = pile.indexOf(card);
            // Only the positions on either side that lie inside the pile are kept, so the first
            // card returns just its right neighbour. This works on any pile, not only the field.
            return new[] { index - 1, index + 1 }.Where(i => i >= 0 && i < pile.count).Select(i => pile[i]).ToArray();
        }
        /// <summary>
        /// The player takes the card onto its field at the position.
        /// </summary>
        public static Task<EventArg> takeControl(this Card card, CardEngine game, Player player, int position)
        {
            // A card taken from a field keeps its damage and flags, because moveCardFromPileToPile
            // changes field state only when a card enters or leaves the field.
            return moveCardFromPileToPile(card, game, card.pile, player.getField(), position);
        }
        #endregion

        #region Buffs
        public static Task<EventArg> addBuffs(this Card[] cards, CardEngine game, BuffDefine buffDefine)
        {
            // Null entries are removed and a null array becomes empty before the event sees it.
            cards = cards?.Where(c => c != null).ToArray() ?? new Card[0];
            return game.doEvent<MassAddBuffEventDefine>(async arg =>
            {
                var buffs = new List<Buff>();
                foreach (var card in arg.getVar<Card[]>(MassAddBuffEventDefine.VAR_CARD))
                {
                    // Each card gets its own Buff instance with a fresh id, so removing it from
                    // one card leaves the others alone.
                    var buff = new Buff(game.nextBuffId(), buffDefine);
                    await game.doEvent<AddBuffEventDefine>(async addArg =>
                    {
                        await changeBuffs(card, game, () => card.addBuffValue(game, buff));
                        // A buff is recorded only when its per-card add event actually ran its
                        // action.
                        buffs.Add(buff);
                    }, (AddBuffEventDefine.VAR_CARD, card), (AddBuffEventDefine.VAR_BUFF_DEFINE, buffDefine), (AddBuffEventDefine.VAR_BUFF, buff));
                }
                // The outer argument ends up holding every buff that was really added.
                arg.setVar(MassAddBuffEventDefine.VAR_BUFFS, buffs.ToArray());
            }, (MassAddBuffEventDefine.VAR_CARD, cards), (MassAddBuffEventDefine.VAR_BUFF_DEFINE, buffDefine), (MassAddBuffEventDefine.VAR_BUFFS, new Buff[0]));
        }
        /// <summary>
        /// Changes the card's buffs and keeps its life: a higher maximum life raises the current
        /// life as much, a lower one caps it. Then its passive effects are updated.
        /// </summary>
        static async Task changeBuffs(Card card, CardEngine game, Action change)
        {
            // Example: a card at 3 of 5 life gets +2 and stands at 5 of 7. When the buff leaves,
            // the maximum drops back to 5 and the current life stays at min(5, 5) = 5.
            int life = getLife(card, game);
            change();
            int newLife = getLife(card, game);
            // This adjustment applies only while current life is stored, that is on the field. Off
            // the field, current life already follows the maximum.
            if (card.getProp<object>(game, PROP_CURRENT_LIFE) is int current && newLife != life)
                card.setPropValue(game, PROP_CURRENT_LIFE, newLife > life ? current + newLife - life : Math.Min(current, newLife));
            // Passive effects are refreshed after the change, so buff effects take hold or stop at
            // once.
            await game.updateCardEffects(card);
        }
        public static Task<EventArg> removeBuff(this Card card, CardEngine game, Buff buff)
        {
            return game.doEvent<RemoveBuffEventDefine>(arg => changeBuffs(card, game, () => card.removeBuffValue(game, buff)),
                (RemoveBuffEventDefine.VAR_CARD, card), (RemoveBuffEventDefine.VAR_BUFF, buff));
        }
        static Task<EventArg> silence(Card card, CardEngine game)
        {
            return game.doEvent<SilenceEventDefine>(arg => changeBuffs(card, game, () =>
            {
                // All buffs go, the silence flag is set and stealth, shield and frozen are cleared
                // inside one change, so life is adjusted once for the whole result. For snapshots,
                // getEffects then drops the define's effects.
                foreach (var buff in card.getBuffs())
                    card.removeBuffValue(game, buff);
                card.setPropValue(game, PROP_SILENCE, true);
                foreach (var prop in new[] { PROP_HAS_STEALTH, PROP_HAS_SHIELD, PROP_IS_FROZEN })
                    card.setPropValue(game, prop, false);
            }), (SilenceEventDefine.VAR_CARD, card));
        }
        public static Task<EventArg> silence(this Card[] cards, CardEngine game)
        {
            return game.doEvent<MassSealEventDefine>(async arg =>
            {
                foreach (var card in arg.getVar<Card[]>(MassSealEventDefine.VAR_CARD))
                    await silence(card, game);
            }, (MassSealEventDefine.VAR_CARD, cards.Where(c => c != null).ToArray()));
        }
        /// <summary>
        /// Raises each per-card silence event with no outer mass event and returns every argument.
        /// </summary>
        public static async Task<EventArg[]> silenceObsoleteMass(this Card[] cards, CardEngine game)
        {
            var events = new List<EventArg>();
            foreach (var card in cards.Where(c => c != null))
                events.Add(await silence(card, game));
            return events.ToArray();
        }
        public static Task<EventArg> shackle(this Card card, CardEngine game)
        {
            // Sets only the runtime frozen flag, which silence or leaving the field clears.
            return game.doEvent<ShackleEventDefine>(arg =>
            {
                card.setPropValue(game, PROP_IS_FROZEN, true);
                return Task.CompletedTask;
            }, (ShackleEventDefine.VAR_CARD, card));
        }
        /// <summary>
        /// Takes the card back to its define: no buffs and no own properties.
        /// </summary>
        public static Task resetCard(this Card card, CardEngine game)
        {
            return card.setDefine(game, card.define, true);
        }
        #endregion

        #region Damage and discard
        static Task<EventArg> damage(Card target, CardEngine game, Card source, int value)
        {
            return game.doEvent<DamageEventDefine>(async arg =>
            {
                // Target, source and amount are all read back from the argument, so the action
                // applies whatever the argument holds when it runs.
                target = arg.getVar<Card>(DamageEventDefine.VAR_CARD);
                source = arg.getVar<Card>(DamageEventDefine.VAR_DAMAGE_SOURCE);
                value = arg.getVar<int>(DamageEventDefine.VAR_DAMAGE);
                // With no target or a non-positive amount, nothing happens: not even shield loss
                // or poison.
                if (target == null || value <= 0)
                    return;
                // Immunity wins over shield, so an immune card keeps its shield. A shield absorbs
                // the whole hit and is used up.
                if (hasKeyword(target, game, "immunity"))
                    value = 0;
                else if (target.getProp<bool>(game, PROP_HAS_SHIELD))
                {
                    await setProp(target, game, PROP_HAS_SHIELD, false);
                    value = 0;
                }
                // Reduction applies after immunity or shield. Example: 5 damage against reduction
                // 2 deals 3.
                value = Math.Max(0, value - target.getProp<int>(game, CardDefineHelper.PROP_DAMAGE_REDUCE));
                // The final amount is written back so the argument reports the damage that was
                // actually dealt.
                arg.setVar(DamageEventDefine.VAR_DAMAGE, value);
                // A blocked or fully reduced hit stops here, so it neither poisons, triggers
                // illusive nor drains.
                if (value <= 0)
                    return;
                // Armor absorbs first. Example: armor 2 against 5 damage leaves 0 armor and 3 life
                // damage.
                int armor = getArmor(target, game);
                if (armor > 0)
                    await loseArmor(target, game, Math.Min(armor, value));
                int lifeDamage = value - Math.Min(armor, value);
                if (lifeDamage > 0)
                    await setProp(target, game, PROP_CURRENT_LIFE, getCurrentLife(target, game) - lifeDamage);
                // Poisonous kills only servants, by marking them killed after the life loss.
                if (source != null && hasKeyword(source, game, "poisonous") && target.isServant())
                    await kill(target, game);
                // An illusive card is killed by any damage that gets through.
                if (hasKeyword(target, game, "illusive"))
                    await kill(target, game);
                // Drain heals the source owner's master by the full amount dealt, including the
                // part absorbed by armor.
                if (source != null && hasKeyword(source, game, "drain") && source.owner?.getMaster() is Card master)
                    await new[] { master }.heal(game, source, value);
            }, (DamageEventDefine.VAR_CARD, target), (DamageEventDefine.VAR_DAMAGE_SOURCE, source), (DamageEventDefine.VAR_DAMAGE, value));
        }
        /// <summary>
        /// The action receives the targets read back from the mass argument; null entries have been
        /// removed and a null array becomes empty.
        /// </summary>
        static Task<EventArg> massDamage(Card[] targets, CardEngine game, Card source, int value, Func<Card[], Task> action)
        {
            return game.doEvent<MassDamageEventDefine>(arg => action(arg.getVar<Card[]>(MassDamageEventDefine.VAR_CARD)),
                (MassDamageEventDefine.VAR_CARD, targets?.Where(t => t != null).ToArray() ?? new Card[0]),
                (MassDamageEventDefine.VAR_DAMAGE_SOURCE, source), (MassDamageEventDefine.VAR_DAMAGE, value));
        }
        public static Task<EventArg> damage(this Card[] targets, CardEngine game, Card source, int value)
        {
            return massDamage(targets, game, source, value, async cards =>
            {
                // Each per-target event starts from the value passed in here, not from the amount
                // stored on the mass argument.
                foreach (var target in cards)
                    await damage(target, game, source, value);
            });
        }
        /// <summary>
        /// Raises each per-target damage event with no mass event and returns every argument.
        /// </summary>
        public static async Task<EventArg[]> damageObsolete(this Card[] targets, CardEngine game, Card source, int value)
        {
            var events = new List<EventArg>();
            foreach (var target in targets?.Where(t => t != null) ?? new Card[0])
                events.Add(await damage(target, game, source, value));
            return events.ToArray();
        }
        /// <summary>
        /// Splits the damage among random targets: one damage at a time to a random target still
        /// alive.
        /// </summary>
        public static Task<EventArg> damageByRandom(this Card[] targets, CardEngine game, Card source, int value)
        {
            return game.doEvent<SplitDamageEventDefine>(async arg =>
            {
                var cards = arg.getVar<Card[]>(SplitDamageEventDefine.VAR_CARD);
                // The count is read from the argument, and each point is dealt as a separate
                // 1-damage event.
                for (int i = 0; i < arg.getVar<int>(SplitDamageEventDefine.VAR_DAMAGE); i++)
                {
                    // Only targets alive by life and not killed are eligible. Example: 3 damage
                    // over two 1-life servants kills both, and the third point finds no target and
                    // stops.
                    var target = cards.Where(c => !c.isDead(game, true, true)).random(game);
                    if (target == null)
                        break;
                    await damage(target, game, source, 1);
                }
            }, (SplitDamageEventDefine.VAR_CARD, targets?.Where(t => t != null).ToArray() ?? new Card[0]),
            (SplitDamageEventDefine.VAR_DAMAGE_SOURCE, source), (SplitDamageEventDefine.VAR_DAMAGE, value));
        }
        /// <summary>
        /// Uses the same loop as damageByRandom, but with no outer split-damage event.
        /// </summary>
        public static async Task<EventArg[]> damageByRandomObsolete(this Card[] targets, CardEngine game, Card source, int value)
        {
            var events = new List<EventArg>();
            var cards = targets?.Where(t => t != null).ToArray() ?? new Card[0];
            for (int i = 0; i < value; i++)
            {
                var target = cards.Where(c => !c.isDead(game, true, true)).random(game);
                if (target == null)
                    break;
                events.Add(await damage(target, game, source, 1));
            }
            return events.ToArray();
        }
        /// <summary>
        /// Damages that many random targets.
        /// </summary>
        public static Task<EventArg> damageByRandomCount(this Card[] targets, CardEngine game, Card source, int value, int count)
        {
            // Up to count random non-null targets are chosen first, then all of them are damaged
            // in one mass damage event.
            return damage((targets?.Where(t => t != null) ?? new Card[0]).randomTake(game, count).ToArray(), game, source, value);
        }
        public static Task<EventArg[]> damageByRandomCountObsolete(this Card[] targets, CardEngine game, Card source, int value, int count)
        {
            return damageObsolete((targets?.Where(t => t != null) ?? new Card[0]).randomTake(game, count).ToArray(), game, source, value);
        }
        static Task<EventArg> discard(Card card, CardEngine game)
        {
            return game.doEvent<DiscardEventDefine>(async arg =>
            {
                // The card is discarded only if it is still in its owner's hand; otherwise the
                // event runs without a move.
                if (card.pile == card.owner?.getHand())
                    await moveCardFromPileToPile(card, game, card.pile, card.owner.getGrave());
            }, (DiscardEventDefine.VAR_PLAYER, card.owner), (DiscardEventDefine.VAR_CARD, card));
        }
        public static Task<EventArg> discard(this Card[] cards, CardEngine game)
        {
            return game.doEvent<MassDiscardEventDefine>(async arg =>
            {
                foreach (var card in arg.getVar<Card[]>(MassDiscardEventDefine.VAR_CARD))
                    await discard(card, game);
            }, (MassDiscardEventDefine.VAR_CARD, cards?.Where(c => c != null).ToArray() ?? new Card[0]));
        }
        public static async Task<EventArg[]> discardObsoleteMass(this Card[] cards, CardEngine game)
        {
            var events = new List<EventArg>();
            foreach (var card in cards?.Where(c => c != null) ?? new Card[0])
                events.Add(await discard(card, game));
            return events.ToArray();
        }
        #endregion

        #region Heal and kill
        static Task<EventArg> heal(Card target, CardEngine game, Card source, int value)
        {
            return game.doEvent<HealEventDefine>(async arg =>
            {
                // The heal is clamped to between 0 and the missing life. Example: at 3 of 7,
                // healing 6 restores 4.
                int healed = Math.Min(Math.Max(arg.getVar<int>(HealEventDefine.VAR_VALUE), 0), Math.Max(0, getLife(target, game) - getCurrentLife(target, game)));
                // The argument records the amount actually healed.
                arg.setVar(HealEventDefine.VAR_HEALED, healed);
                if (healed > 0)
                    await setProp(target, game, PROP_CURRENT_LIFE, getCurrentLife(target, game) + healed);
            }, (HealEventDefine.VAR_CARD, target), (HealEventDefine.VAR_HEAL_SOURCE, source), (HealEventDefine.VAR_VALUE, value), (HealEventDefine.VAR_HEALED, 0));
        }
        public static Task<EventArg> heal(this Card[] targets, CardEngine game, Card source, int value)
        {
            return game.doEvent<MassHealEventDefine>(async arg =>
            {
                // The targets come from the mass argument; the amount and source are the
                // parameters.
                foreach (var target in arg.getVar<Card[]>(MassHealEventDefine.VAR_CARD))
                    await heal(target, game, source, value);
            }, (MassHealEventDefine.VAR_CARD, targets?.Where(t => t != null).ToArray() ?? new Card[0]), (MassHealEventDefine.VAR_HEAL_SOURCE, source), (MassHealEventDefine.VAR_VALUE, value));
        }
        public static async Task<EventArg[]> healObsolete(this Card[] targets, CardEngine game, Card source, int value)
        {
            var events = new List<EventArg>();
            foreach (var target in targets?.Where(t => t != null) ?? new Card[0])
                events.Add(await heal(target, game, source, value));
            return events.ToArray();
        }
        /// <summary>
        /// Marks the card to be destroyed at the next death check.
        /// </summary>
        public static Task<EventArg> kill(this Card card, CardEngine game)
        {
            // Only the kill flag is set. The card stays where it is until isDead with checkKilled
            // notices the flag.
            return setProp(card, game, PROP_IS_DEAD, true);
        }
        /// <summary>
        /// Each card gets its own event, in order, with no outer mass event.
        /// </summary>
        public static async Task<EventArg[]> kill(this Card[] cards, CardEngine game)
        {
            var events = new List<EventArg>();
            foreach (var card in cards?.Where(c => c != null) ?? new Card[0])
                events.Add(await kill(card, game));
            return events.ToArray();
        }
        #endregion

        #region Moves
        /// <summary>
        /// Moves the card from the pile (null for a card in no pile) into the other at the position
        /// (the end for -1). It fails when the card is not in fromPile or toPile is full. A card
        /// entering the field gets its life, stealth and shield, and is not ready; one leaving it
        /// loses that state.
        /// </summary>
        public static Task<EventArg> moveCardFromPileToPile(this Card card, CardEngine game, Pile fromPile, Pile toPile, int position = -1)
        {
            return game.doEvent<MoveCardEventDefine>(async arg =>
            {
                var to = arg.getVar<Pile>(MoveCardEventDefine.VAR_TO_PILE);
                // Success stays false when the card has already left fromPile, the destination is
                // null, or the destination is full.
                if (card.pile != fromPile || to == null || to.isFull)
                    return;
                var from = card.pile;
                // The position is read from the argument, so the move uses whatever position the
                // argument holds; -1 means the end of the pile.
                await game.moveCard(card, to, arg.getVar<int>(MoveCardEventDefine.VAR_POSITION));
                // The field is recognized by pile name, and a card with no previous pile counts as
                // not coming from the field.
                bool toField = to.name == "Field", fromField = from?.name == "Field";
                if (fromField && !toField)
                {
                    // Leaving the field resets these properties to null, so current life falls
                    // back to the maximum and the flags read false.
                    foreach (var prop in FIELD_PROPS)
                        card.setPropValue(game, prop, null);
                }
                if (toField && !fromField)
                {
                    // Entering fixes current life at its value now, which off the field is the
                    // maximum life; damage taken on the field is then tracked in this property.
                    card.setPropValue(game, PROP_CURRENT_LIFE, getCurrentLife(card, game));
                    // A card that enters is not ready and has made no attacks; canAttack then
                    // needs charge or rush.
                    card.setPropValue(game, PROP_IS_READY, false);
                    card.setPropValue(game, PROP_ATTACK_TIMES, 0);
                    // Stealth and shield start from the card's keywords.
                    card.setPropValue(game, PROP_HAS_STEALTH, hasKeyword(card, game, "stealth"));
                    card.setPropValue(game, PROP_HAS_SHIELD, hasKeyword(card, game, "shield"));
                }
                // Visibility is updated for the destination pile whether or not the field changed.
                updateVisibility(card, game, to);
                arg.setVar(MoveCardEventDefine.VAR_SUCCESS, true);
            }, (MoveCardEventDefine.VAR_CARD, card), (MoveCardEventDefine.VAR_FROM_PILE, fromPile), (MoveCardEventDefine.VAR_TO_PILE, toPile),
            (MoveCardEventDefine.VAR_POSITION, position), (MoveCardEventDefine.VAR_SUCCESS, false));
        }
        /// <summary>
        /// Cards in the piles on the table are seen by every player, those in a hand or the delay
        /// area by their owner too, and no one sees the cards of a deck.
        /// </summary>
        static void updateVisibility(Card card, CardEngine game, Pile pile)
        {
            // A deck hides the card from everyone. Public piles show it to all players, and owner
            // piles show it to their owner. Other players keep their old visibility, so a card
            // seen on the table stays visible to them after it returns to a hand.
            bool isPublic = PUBLIC_PILES.Contains(pile.name);
            foreach (var player in game.players)
            {
                if (pile.name == "Deck")
                    card.setVisibleValue(player, false);
                else if (isPublic || player == pile.owner && OWNER_PILES.Contains(pile.name))
                    card.setVisibleValue(player, true);
            }
        }
        static readonly string[] PUBLIC_PILES = { "Field", "Grave", "Master", "Skill", "Item", "Warp" };
        static readonly string[] OWNER_PILES = { "Hand", "Init", "Head" };
        /// <summary>
        /// A new card of the same define with the card's properties and buffs, put into the pile.
        /// </summary>
        public static async Task<Card> cloneCardTo(this Card card, CardEngine game, Pile targetPile, int position)
        {
            // Properties are copied directly and each buff is rebuilt from its define with a new
            // id, without events or life adjustment.
            var clone = game.createCard(card.define);
            foreach (var pair in card.copyProps())
                clone.setPropValue(game, pair.Key, pair.Value);
            foreach (var buff in card.getBuffs())
                clone.addBuffValue(game, new Buff(game.nextBuffId(), buff.define));
            // A null pile leaves the clone out of every pile. Otherwise it moves from no pile, so
            // a move onto the field runs the field-entry setup.
            if (targetPile != null)
                await moveCardFromPileToPile(clone, game, null, targetPile, position);
            return clone;
        }
        static Task<EventArg> massMove<T>(Card[] cards, CardEngine game, Player player, Func<Card, Task<EventArg>> move) where T : EventDefine, new()
        {
            const string VAR_MOVED = MassMoveCardEventDefine.VAR_MOVED_CARDS;
            return game.doEvent<T>(async arg =>
            {
                // A card counts as moved when its move reports success, or when the per-card event
                // was an enter-field event and the card is on the player's field by the end.
                var moved = new List<Card>();
                foreach (var card in cards?.Where(c => c != null).ToArray() ?? new Card[0])
                {
                    var moveArg = await move(card);
                    if (moveArg != null && (moveArg.getVar<bool>(MoveCardEventDefine.VAR_SUCCESS) || moveArg.define is EnterFieldEventDefine && card.pile == player.getField()))
                        moved.Add(card);
                }
                // The outer argument lists only the cards that were counted as moved.
                arg.setVar(VAR_MOVED, moved.ToArray());
            }, (THHEventDefine.VAR_PLAYER, player), (VAR_MOVED, new Card[0]));
        }
        public static Task<EventArg> moveToField(this Card[] cards, CardEngine game, Player player)
        {
            // Each card's move is wrapped in an EnterFieldEventDefine event and placed at the end
            // of the field.
            return massMove<MassEnterFieldEventDefine>(cards, game, player, card => game.doEvent<EnterFieldEventDefine>(async arg =>
            {
                await moveCardFromPileToPile(card, game, card.pile, player.getField());
            }, (EnterFieldEventDefine.VAR_PLAYER, player), (EnterFieldEventDefine.VAR_CARD, card), (EnterFieldEventDefine.VAR_POSITION, -1)));
        }
        public static Task<EventArg> returnToHand(this Card[] cards, CardEngine game, Player player)
        {
            // Each card moves from its current pile to the player's hand, which fails if the hand
            // is full.
            return massMove<MassReturnHandEventDefine>(cards, game, player, card => moveCardFromPileToPile(card, game, card.pile, player.getHand()));
        }
        public static Task<EventArg> moveToDeck(this Card[] cards, CardEngine game, Player player, bool top)
        {
            // With top set, the card goes at the end of the deck; otherwise it goes to the index
            // game.randomInt(0, deck count) returns.
            return massMove<MassShuffleToDeckEventDefine>(cards, game, player, card =>
                moveCardFromPileToPile(card, game, card.pile, player.getDeck(), top ? -1 : game.randomInt(0, player.getDeck().count)));
        }
        public static Task<EventArg> moveToGrave(this Card[] cards, CardEngine game, Player player)
        {
            return massMove<MassMoveCardEventDefine>(cards, game, player, card => moveCardFromPileToPile(card, game, card.pile, player.getGrave()));
        }
        public static Task<EventArg> moveToHead(this Card[] cards, CardEngine game, Player player)
        {
            return massMove<MassMoveToHeadEventDefine>(cards, game, player, card => moveCardFromPileToPile(card, game, card.pile, player.getHead()));
        }
        public static Task<EventArg> moveToHead(this Card card, CardEngine game, Player player, int position)
        {
            // Moves a single card to the delay area at the given position, with no mass event.
            return moveCardFromPileToPile(card, game, card.pile, player.getHead(), position);
        }
        public static Task<EventArg> moveToWarp(this Card[] cards, CardEngine game, Player player)
        {
            return massMove<MassMoveCardEventDefine>(cards, game, player, card => moveCardFromPileToPile(card, game, card.pile, player.getWarp()));
        }
        #endregion
    }
}
