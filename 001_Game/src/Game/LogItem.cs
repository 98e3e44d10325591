using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game
{
    /// <summary>
    /// A row of the battle log: the event it shows and its nesting level under the event that
    /// caused it (0 for a top event).
    /// </summary>
    public class LogItem
    {
        public IEventArg arg;
        public int level;
    }
}
