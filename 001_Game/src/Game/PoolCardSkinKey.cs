/*
 * Pairs a card skin with the card pool it belongs to; both are fixed at construction, and
 * instances compare by reference.
 */
using TouhouCardEngine.Shared;
using UI;

namespace Game
{
    /// <summary>
    /// 卡牌皮肤与它所在的卡池
    /// </summary>
    public class PoolCardSkinKey
    {
        public ICardPoolReference poolRef { get; }
        public CardSkinData skin { get; }

        public PoolCardSkinKey(ICardPoolReference poolRef, CardSkinData skin)
        {
            this.poolRef = poolRef;
            this.skin = skin;
        }
    }
}
