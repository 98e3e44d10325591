namespace TouhouCardEngine
{
    /// <summary>
    /// An event of an effect being used.
    /// </summary>
    public interface IEffectEventDefine
    {
        /// <summary>
        /// The card whose effect it is.
        /// </summary>
        Card getCard(EventArg eventArg);
        Effect getEffect(EventArg eventArg);
    }
}
