/*
 * Stores a room player's deck and ready flag as player properties through extension methods.
 * setDeck writes the deck as a define-reference array, and getDeck rebuilds a Deck from that
 * array.
 */
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 房间玩家的卡组与准备状态，存在玩家的属性里
    /// </summary>
    public static class RoomPlayerDataDeckHelper
    {
        /// <summary>
        /// 卡组存为toDefRefArray(true)的结果，与本机发送的玩家属性"deck"相同
        /// </summary>
        public const string PROP_DECK = "deck";
        public const string PROP_READY = "ready";

        /// <summary>
        /// 没有设置卡组时返回null
        /// </summary>
        public static Deck getDeck(this RoomPlayerData playerData)
        {
            var defRefs = playerData.getProp<DefineReference[]>(PROP_DECK);
            // A null array and an empty array both mean no deck. setDeck(null) stores null through
            // the ?. operator, so a cleared deck reads back here as null.
            if (defRefs == null || defRefs.Length == 0)
                return null;
            return new Deck(defRefs);
        }

        public static void setDeck(this RoomPlayerData playerData, Deck deck)
        {
            playerData.setProp(PROP_DECK, deck?.toDefRefArray(true));
        }

        public static bool getReady(this RoomPlayerData playerData)
        {
            return playerData.getProp<bool>(PROP_READY);
        }

        public static void setReady(this RoomPlayerData playerData, bool ready)
        {
            playerData.setProp(PROP_READY, ready);
        }
    }
}
