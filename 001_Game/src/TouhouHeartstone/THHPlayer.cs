using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about players: their piles, gems and fatigue, and the commands a player
    /// gives. Also callable as extension methods.
    /// </summary>
    public static class THHPlayer
    {
        #region Piles
        public static Pile getHand(this Player player)
        {
            return player.getPile("Hand");
        }
        public static Pile getDeck(this Player player)
        {
            return player.getPile("Deck");
        }
        public static Pile getGrave(this Player player)
        {
            return player.getPile("Grave");
        }
        public static Pile getField(this Player player)
        {
            return player.getPile("Field");
        }
        /// <summary>
        /// The pile of delayed cards.
        /// </summary>
        public static Pile getHead(this Player player)
        {
            return player.getPile("Head");
        }
        /// <summary>
        /// The starting hand, before the replacement.
        /// </summary>
        public static Pile getInit(this Player player)
        {
            return player.getPile("Init");
        }
        /// <summary>
        /// The pile cards wait in for a while.
        /// </summary>
        public static Pile getWarp(this Player player)
        {
            return player.getPile("Warp");
        }
        /// <summary>
        /// The card in the player's pile "Master", or null.
        /// </summary>
        public static Card getMaster(this Player player)
        {
            return player.getPile("Master")?.FirstOrDefault();
        }
        public static Card getSkill(this Player player)
        {
            return player.getPile("Skill")?.FirstOrDefault();
        }
        public static Card getItem(this Player player)
        {
            return player.getPile("Item")?.FirstOrDefault();
        }
        /// <summary>
        /// Removes a pile made during the game from the player.
        /// </summary>
        public static bool removePlayerPile(this Player player, CardEngine game, Pile pile)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The defines of the deck the player started with.
        /// </summary>
        public static CardDefine[] getStartDeck(this Player player)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Gems, fatigue and turns
        public static int getGem(this Player player)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> setGem(this Player player, CardEngine game, int value)
        {
            throw new NotImplementedException();
        }
        public static int getMaxGem(this Player player)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> setMaxGem(this Player player, CardEngine game, int value)
        {
            throw new NotImplementedException();
        }
        public static int getFatigue(this Player player)
        {
            throw new NotImplementedException();
        }
        public static void setFatigue(this Player player, CardEngine game, int value)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Deals the player's fatigue damage and raises it by one.
        /// </summary>
        public static Task<EventArg> fatigue(this Player player, CardEngine game)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// How many turns the player has had.
        /// </summary>
        public static int getTurnCount(this Player player)
        {
            throw new NotImplementedException();
        }
        public static int getSpellDamage(this Player player, CardEngine game, int baseDamage, Card spellCard = null)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Actions
        /// <summary>
        /// Draws the top card of the deck; a full hand burns it instead.
        /// </summary>
        public static Task draw(this Player player, CardEngine game, out EventArg drawEvent, out EventArg burnEvent)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Draws that card of the deck; a full hand burns it instead.
        /// </summary>
        public static Task draw(this Player player, CardEngine game, Card card, out EventArg drawEvent, out EventArg burnEvent)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> createToken(this Player player, CardEngine game, CardDefine define, int position)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> equip(this Player player, CardEngine game, Pile fromPile, Card card)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> tryEnterHead(this Player player, CardEngine game, Pile fromPile, Card card)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Reveals the top card of each player's deck that passes the filter and compares them.
        /// </summary>
        public static Task<EventArg> revealDuel(this Player player, CardEngine game, Func<Card, Task<bool>> filter)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Answers the starting hand replacement with the cards to replace.
        /// </summary>
        public static Task cmdInitReplace(this Player player, CardEngine game, params Card[] cards)
        {
            throw new NotImplementedException();
        }
        public static Task cmdUse(this Player player, CardEngine game, Card card, int position = 0, params Card[] targets)
        {
            throw new NotImplementedException();
        }
        public static Task cmdAttack(this Player player, CardEngine game, Card card, Card target)
        {
            throw new NotImplementedException();
        }
        public static Task cmdTurnEnd(this Player player, CardEngine game)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
