using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// What a flow runs in: the game, and the element a condition is evaluated for.
    /// </summary>
    public class FlowEnv
    {
        public FlowEnv(CardEngine game)
        {
            this.game = game;
        }
        public CardEngine game { get; }
        /// <summary>
        /// The card, buff, effect and event the running effect belongs to (null when none).
        /// </summary>
        public Card card { get; set; }
        public Buff buff { get; set; }
        public Effect effect { get; set; }
        public EventArg eventArg { get; set; }
        /// <summary>
        /// Binds the element the condition is evaluated for.
        /// </summary>
        public void setElement(object element)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Binds a value to the given element input.
        /// </summary>
        public void setElement(object element, object value)
        {
            throw new NotImplementedException();
        }
    }
}
