using System;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The settings of a match: random seed, player order, shuffling, timeouts, starting gems, rule
    /// mode and the card pools in use.
    /// </summary>
    [Serializable]
    public class HearthstoneOption
    {
        /// <summary>
        /// Seeds the game's random numbers; a new option takes one from the clock.
        /// </summary>
        public int randomSeed = (int)DateTime.Now.Ticks;
        /// <summary>
        /// Player ids in turn order.
        /// </summary>
        public int[] sortedPlayers = new int[0];
        public bool shuffle = true;
        /// <summary>
        /// Seconds to replace the starting hand.
        /// </summary>
        public float timeoutForInitReplace = 30;
        /// <summary>
        /// Seconds of one turn.
        /// </summary>
        public float timeoutForTurn = 75;
        /// <summary>
        /// Gems a player starts with.
        /// </summary>
        public int startGem = 0;
        /// <summary>
        /// 0 is the normal rules, 1 the homebrew rules.
        /// </summary>
        public int gameRuleMode = 0;
        public CardPoolInfoPack[] cardPools = new CardPoolInfoPack[0];
    }
}
