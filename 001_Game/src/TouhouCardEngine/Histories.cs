namespace TouhouCardEngine.Histories
{
    /// <summary>
    /// A card at one point of the game's history: the card and the index of the change after
    /// which it is taken.
    /// </summary>
    public class CardState
    {
        public CardState(Card card, int stateIndex)
        {
            this.card = card;
            this.stateIndex = stateIndex;
        }
        public Card card { get; }
        public int stateIndex { get; }
    }

    /// <summary>
    /// Something the recorded changes of a game can be reverted on, such as a card snapshot.
    /// </summary>
    public interface IChangeable
    {
    }
}
