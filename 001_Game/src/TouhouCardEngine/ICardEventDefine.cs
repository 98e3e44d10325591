namespace TouhouCardEngine
{
    /// <summary>
    /// An event about one card.
    /// </summary>
    public interface ICardEventDefine
    {
        /// <summary>
        /// The card the event is about.
        /// </summary>
        Card getCard(IEventArg eventArg);
    }
}
