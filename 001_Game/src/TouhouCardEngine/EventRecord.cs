namespace TouhouCardEngine
{
    /// <summary>
    /// A recorded event of the game's history.
    /// </summary>
    public class EventRecord
    {
        public EventRecord(EventArg eventArg)
        {
            this.eventArg = eventArg;
        }
        public EventArg eventArg { get; }
        /// <summary>
        /// The value the event's variable had, or null.
        /// </summary>
        public object getVar(string varName)
        {
            return eventArg?.getVar(varName);
        }
    }
}
