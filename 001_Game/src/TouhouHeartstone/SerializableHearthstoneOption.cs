using System;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The stored form of a <see cref="HearthstoneOption"/>.
    /// </summary>
    [Serializable]
    public class SerializableHearthstoneOption
    {
        public int randomSeed;
        public int[] sortedPlayers;
        public bool shuffle;
        public float timeoutForInitReplace;
        public float timeoutForTurn;
        public int startGem;
        public int gameRuleMode;
        public CardPoolInfoPack[] cardPools;

        public SerializableHearthstoneOption()
        {
        }
        public SerializableHearthstoneOption(HearthstoneOption option)
        {
            randomSeed = option.randomSeed;
            sortedPlayers = option.sortedPlayers;
            shuffle = option.shuffle;
            timeoutForInitReplace = option.timeoutForInitReplace;
            timeoutForTurn = option.timeoutForTurn;
            startGem = option.startGem;
            gameRuleMode = option.gameRuleMode;
            cardPools = option.cardPools;
        }
        public HearthstoneOption toOption()
        {
            return new HearthstoneOption
            {
                randomSeed = randomSeed,
                sortedPlayers = sortedPlayers,
                shuffle = shuffle,
                timeoutForInitReplace = timeoutForInitReplace,
                timeoutForTurn = timeoutForTurn,
                startGem = startGem,
                gameRuleMode = gameRuleMode,
                cardPools = cardPools,
            };
        }
    }
}
