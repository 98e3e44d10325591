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
namespace TouhouCardEngine.Histories
{
    /// <summary>
    /// One recorded change of a card, which can be undone on a snapshot of that card.
    /// </summary>
    internal abstract class CardChange
    {
        protected CardChange(Card card)
        {
            this.card = card;
        }
        public Card card { get; }
        public abstract void revert(CardSnapshot snapshot);
    }
    internal class CardPropChange : CardChange
    {
        public CardPropChange(Card card, string propName, bool hadValue, object oldValue) : base(card)
        {
            this.propName = propName;
            this.hadValue = hadValue;
            this.oldValue = oldValue;
        }
        public override void revert(CardSnapshot snapshot) => snapshot.revertProp(propName, hadValue, oldValue);
        string propName { get; }
        bool hadValue { get; }
        object oldValue { get; }
    }
    internal class CardPileChange : CardChange
    {
        public CardPileChange(Card card, Pile oldPile, int oldPosition, Player oldOwner) : base(card)
        {
            this.oldPile = oldPile;
            this.oldPosition = oldPosition;
            this.oldOwner = oldOwner;
        }
        public override void revert(CardSnapshot snapshot) => snapshot.revertPile(oldPile, oldPosition, oldOwner);
        Pile oldPile { get; }
        int oldPosition { get; }
        Player oldOwner { get; }
    }
    internal class CardDefineChange : CardChange
    {
        public CardDefineChange(Card card, CardDefine oldDefine) : base(card)
        {
            this.oldDefine = oldDefine;
        }
        public override void revert(CardSnapshot snapshot) => snapshot.revertDefine(oldDefine);
        CardDefine oldDefine { get; }
    }
    internal class CardBuffChange : CardChange
    {
        public CardBuffChange(Card card, Buff buff, bool added, int index) : base(card)
        {
            this.buff = buff;
            this.added = added;
            this.index = index;
        }
        public override void revert(CardSnapshot snapshot) => snapshot.revertBuff(buff, added, index);
        Buff buff { get; }
        bool added { get; }
        int index { get; }
    }
}
