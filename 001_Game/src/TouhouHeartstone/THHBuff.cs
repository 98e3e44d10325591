/*
 * Changes a buff's property inside a BuffPropertyChangeEventDefine event and returns that event's
 * argument.
 */
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game's rules about buffs. Also callable as extension methods.
    /// </summary>
    public static class THHBuff
    {
        public static Task<EventArg> setProp(this Buff buff, CardEngine game, string propName, object value)
        {
            return game.doEvent<BuffPropertyChangeEventDefine>(arg =>
            {
                // The name and value come back out of the event argument rather than the
                // parameters, so the buff gets whatever the argument holds when the action runs.
                buff.setPropValue(arg.getVar<string>(BuffPropertyChangeEventDefine.VAR_PROP_NAME), arg.getVar(BuffPropertyChangeEventDefine.VAR_VALUE));
                return Task.CompletedTask;
            }, (BuffPropertyChangeEventDefine.VAR_BUFF, buff), (BuffPropertyChangeEventDefine.VAR_PROP_NAME, propName), (BuffPropertyChangeEventDefine.VAR_VALUE, value));
        }
    }
}
