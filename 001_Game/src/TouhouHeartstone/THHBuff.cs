using System;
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
            throw new NotImplementedException();
        }
    }
}
