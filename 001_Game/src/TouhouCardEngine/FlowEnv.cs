namespace TouhouCardEngine
{
    /// <summary>
    /// What a flow runs in: the game, the card, buff, effect and event the graph runs for (a node
    /// method's parameters of these types without an ActionNodeParam get them), and the element a
    /// condition is evaluated for.
    /// </summary>
    public class FlowEnv
    {
        public FlowEnv(CardEngine game)
        {
            this.game = game;
        }
        public CardEngine game { get; }
        public Card card { get; set; }
        public Buff buff { get; set; }
        public Effect effect { get; set; }
        public EventArg eventArg { get; set; }
        /// <summary>
        /// Binds the element the condition is evaluated for: the running node's element output
        /// gives it.
        /// </summary>
        public void setElement(object element)
        {
            this.element = element;
            hasElement = true;
        }
        /// <summary>
        /// Binds a value to the element output of the running node; element is the node method's
        /// parameter that stands for that output.
        /// </summary>
        public void setElement(object element, object value)
        {
            setElement(value);
        }
        internal FlowEnv copy()
        {
            return new FlowEnv(game)
            {
                card = card,
                buff = buff,
                effect = effect,
                eventArg = eventArg,
            };
        }
        internal object element { get; private set; }
        internal bool hasElement { get; private set; }
    }
}
