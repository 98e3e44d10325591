using System;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about happening events. Also callable as extension methods.
    /// </summary>
    public static class THHEvent
    {
        /// <summary>
        /// Changes a variable of an event that is happening.
        /// </summary>
        public static Task<EventArg> changeEventVar(this EventArg eventArg, CardEngine game, string varName, object value)
        {
            throw new NotImplementedException();
        }
    }
}
