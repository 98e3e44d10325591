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
            return game.doEvent<SetEventVarEventDefine>(arg =>
            {
                eventArg.setVar(arg.getVar<string>(SetEventVarEventDefine.VAR_VAR_NAME), arg.getVar(SetEventVarEventDefine.VAR_VALUE));
                return Task.CompletedTask;
            }, (SetEventVarEventDefine.VAR_EVENT, eventArg), (SetEventVarEventDefine.VAR_VAR_NAME, varName), (SetEventVarEventDefine.VAR_VALUE, value));
        }
    }
}
