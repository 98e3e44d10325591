using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about the whole game: its option, turns, players' order, and the game-wide
    /// actions. Also callable as extension methods.
    /// </summary>
    public static class THHGame
    {
        public static HearthstoneOption getOption(this CardEngine game)
        {
            throw new NotImplementedException();
        }

        #region Players and turns
        /// <summary>
        /// The players in turn order.
        /// </summary>
        public static Player[] getSortedPlayers(this CardEngine game)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The first other player of the game, or null.
        /// </summary>
        public static Player getOpponent(this CardEngine game, Player player)
        {
            return game.players.FirstOrDefault(p => p != player);
        }
        public static Player getCurrentPlayer(this CardEngine game)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The number of the current turn, the first being 1.
        /// </summary>
        public static int getTurnCount(this CardEngine game)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The timer of the current turn, or null.
        /// </summary>
        public static ITimer getTurnTimer(this CardEngine game)
        {
            throw new NotImplementedException();
        }
        #endregion

        public static Card[] findAllCardsInField(this CardEngine game, Func<Card, bool> filter)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Checks deaths and the end of the game.
        /// </summary>
        public static Task updateGameState(this CardEngine game)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> gameEnd(this CardEngine game, Player[] winners)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Asks the player to choose one of the cards.
        /// </summary>
        public static Task<Card> askSelect(this CardEngine game, Player player, Card[] cards, int count)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Asks the player to choose one of the card defines.
        /// </summary>
        public static Task<CardDefine> askSelect(this CardEngine game, Player player, CardDefine[] defines, int count)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> Reveal(this CardEngine game, Card card, bool visible)
        {
            throw new NotImplementedException();
        }
        public static Task<EventArg> revealCardDefine(this CardEngine game, CardDefine define, Player player, bool invisibleForSelf, bool invisibleForOpponent)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// A copy of the define the game may change.
        /// </summary>
        public static CardDefine cloneCardDefine(this CardEngine game, CardDefine define)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// One define joining the given ones.
        /// </summary>
        public static CardDefine conjoinCardDefines(this CardEngine game, CardDefine[] defines)
        {
            throw new NotImplementedException();
        }
    }
}
