/*
 * Converts match settings to and from a copy keyed for MessagePack. The option constructor copies
 * each field in, and toOption builds a new HearthstoneOption from them.
 */
using System;
using MessagePack;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The stored form of a <see cref="HearthstoneOption"/>.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableHearthstoneOption
    {
        /// <summary>
        /// Keys 0 to 7 fix each field's place in the serialized data. Renumbering one makes stored
        /// data load into the wrong field.
        /// </summary>
        [Key(0)]
        public int randomSeed;
        [Key(1)]
        public int[] sortedPlayers;
        [Key(2)]
        public bool shuffle;
        [Key(3)]
        public float timeoutForInitReplace;
        [Key(4)]
        public float timeoutForTurn;
        [Key(5)]
        public int startGem;
        [Key(6)]
        public int gameRuleMode;
        [Key(7)]
        public CardPoolInfoPack[] cardPools;

        /// <summary>
        /// Lets a serializer create an empty instance and then fill in the keyed fields.
        /// </summary>
        public SerializableHearthstoneOption()
        {
        }
        public SerializableHearthstoneOption(HearthstoneOption option)
        {
            randomSeed = option.randomSeed;
            // Only the array references are copied, so both objects share the same sortedPlayers
            // and cardPools arrays.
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
            // Every field is set from this copy, so HearthstoneOption's defaults are replaced. For
            // example, an instance never filled in gives shuffle false, zero timeouts and null
            // arrays.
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
