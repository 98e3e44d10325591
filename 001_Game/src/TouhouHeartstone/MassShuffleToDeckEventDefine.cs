using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are shuffled into the deck.
    /// </summary>
    public class MassShuffleToDeckEventDefine : THHEventDefine
    {
        public const string VAR_MOVED_CARDS = "移动的卡牌";
        public MassShuffleToDeckEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card[]>(VAR_MOVED_CARDS));
        }
        protected override string logName => "群体洗入牌库";
    }
}
