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
        static bool isOfType(ICardData card, string type)
        {
            return card?.define?.type == type;
        }
        public static bool isTrap(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Stats
        public static int getCost(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static int getAttack(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The maximum life.
        /// </summary>
        public static int getLife(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static int getCurrentLife(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static int getArmor(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static int getSpellDamage(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static int getChargedLevel(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool isCharged(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static int getAttackTimes(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool isUsed(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool isSilenced(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool isDead(this Card card, CardEngine game, bool checkHealth, bool checkKilled)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> setProp(this Card card, CardEngine game, string propName, object value)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> setUsed(this Card card, CardEngine game, bool value)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> setAttackTimes(this Card card, CardEngine game, int value)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> setChargeLevel(this Card card, CardEngine game, int level)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> gainArmor(this Card card, CardEngine game, int count)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> loseArmor(this Card card, CardEngine game, int count)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Tags and keywords
        public static string[] getTags(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool hasTag(this ICardData card, CardEngine game, string tag)
        {
            throw new NotImplementedException();
        }
        public static bool hasKeyword(this ICardData card, CardEngine game, string keyword)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Skill of a master
        /// <summary>
        /// The reference of the skill a master card define brings. Not an extension method: the
        /// engine's CardDefineHelper has the extension of the same name.
        /// </summary>
        public static DefineReference getSkillRef(CardDefine define)
        {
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
            throw new NotImplementedException();
        }
        public static bool hasDeathRattle(this ICardData card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The active effects of the card and its buffs that need targets.
        /// </summary>
        public static BuffEffectPair[] getFullTargetActiveEffects(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool hasFullTargetActiveEffect(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool isNeedTarget(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The effects that still accept more targets after the selected ones.
        /// </summary>
        public static BuffEffectPair[] filterTargetEffects(this Card card, CardEngine game, IEnumerable<BuffEffectPair> effects, Card[] selectedTargets)
        {
            throw new NotImplementedException();
        }
        public static Card[] getAvaliableTargets(this Card card, CardEngine game, IEnumerable<BuffEffectPair> effects, Card[] selectedTargets = null)
        {
            throw new NotImplementedException();
        }
        public static bool isValidTargetForEffects(this Card card, CardEngine game, IEnumerable<BuffEffectPair> effects, Card target, out string error, Card[] selectedTargets = null)
        {
            throw new NotImplementedException();
        }
        public static Task triggerActiveEffect(this Card card, CardEngine game, Card[] targets)
        {
            throw new NotImplementedException();
        }
        public static Task triggerBattlecries(this Card card, CardEngine game, Card[] targets)
        {
            throw new NotImplementedException();
        }
        public static Task triggerDeathRattles(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static Task triggerCardDefineActiveEffect(this Card card, CardEngine game, CardDefine define, Card[] targets)
        {
            throw new NotImplementedException();
        }
        public static Task triggerCardDefineBattlecries(this Card card, CardEngine game, CardDefine define, Card[] targets)
        {
            throw new NotImplementedException();
        }
        public static Task triggerCardDefineDeathRattles(this Card card, CardEngine game, CardDefine define)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Usable and attack
        public static bool isUsable(this Card card, CardEngine game, Player player, out string info)
        {
            throw new NotImplementedException();
        }
        public static bool canAttack(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static bool isAttackable(this Card card, CardEngine game, Card target, out string error)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Attacks the target, whether the card can attack or not.
        /// </summary>
        public static Task<EventArg> forceAttack(this Card card, CardEngine game, Card target)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Field
        /// <summary>
        /// The cards beside the card on its field.
        /// </summary>
        public static Card[] getNearbyCards(this Card card)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> takeControl(this Card card, CardEngine game, Player player, int position)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Buffs
        public static Task<EventArg> addBuffs(this Card[] cards, CardEngine game, BuffDefine buffDefine)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> removeBuff(this Card card, CardEngine game, Buff buff)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> silence(this Card[] cards, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg[]> silenceObsoleteMass(this Card[] cards, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> shackle(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static Task resetCard(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Damage and discard
        public static Task<EventArg> damage(this Card[] targets, CardEngine game, Card source, int value)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg[]> damageObsolete(this Card[] targets, CardEngine game, Card source, int value)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Splits the damage among random targets.
        /// </summary>
        public static Task<EventArg> damageByRandom(this Card[] targets, CardEngine game, Card source, int value)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg[]> damageByRandomObsolete(this Card[] targets, CardEngine game, Card source, int value)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Damages that many random targets.
        /// </summary>
        public static Task<EventArg> damageByRandomCount(this Card[] targets, CardEngine game, Card source, int value, int count)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg[]> damageByRandomCountObsolete(this Card[] targets, CardEngine game, Card source, int value, int count)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> discard(this Card[] cards, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg[]> discardObsoleteMass(this Card[] cards, CardEngine game)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Heal and kill
        public static Task<EventArg> heal(this Card[] targets, CardEngine game, Card source, int value)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg[]> healObsolete(this Card[] targets, CardEngine game, Card source, int value)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> kill(this Card card, CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg[]> kill(this Card[] cards, CardEngine game)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Moves
        public static Task<EventArg> moveCardFromPileToPile(this Card card, CardEngine game, Pile fromPile, Pile toPile, int position = -1)
        {
            throw new NotImplementedException();
        }
        public static Task<Card> cloneCardTo(this Card card, CardEngine game, Pile targetPile, int position)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> moveToField(this Card[] cards, CardEngine game, Player player)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> returnToHand(this Card[] cards, CardEngine game, Player player)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> moveToDeck(this Card[] cards, CardEngine game, Player player, bool top)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> moveToGrave(this Card[] cards, CardEngine game, Player player)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> moveToHead(this Card[] cards, CardEngine game, Player player)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> moveToHead(this Card card, CardEngine game, Player player, int position)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> moveToWarp(this Card[] cards, CardEngine game, Player player)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
