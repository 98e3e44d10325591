using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// A card named by an event's description: either a card of the game, or, when there is none,
    /// only a card define.
    /// </summary>
    public class DescribableCard
    {
        public TouhouCardEngine.Card card { get; }
        public CardDefine define { get; }

        public DescribableCard(TouhouCardEngine.Card card)
        {
            this.card = card;
        }

        public DescribableCard(CardDefine define)
        {
            this.define = define;
        }
    }
}
