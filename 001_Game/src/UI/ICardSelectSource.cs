namespace UI
{
    /// <summary>
    /// Marks what a card selection was opened for, so the editor knows what to do with the card
    /// chosen (see CardPoolEditor.onCardSelected).
    /// </summary>
    public interface ICardSelectSource
    {
    }
}
