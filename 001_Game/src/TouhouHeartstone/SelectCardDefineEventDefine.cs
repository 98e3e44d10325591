using System;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player chooses one of some card defines.
    /// </summary>
    public class SelectCardDefineEventDefine : EventDefine
    {
        public static Task<EventArg> doEvent(CardEngine game, Player player, CardDefine[] defines, int count)
        {
            throw new NotImplementedException();
        }
    }
}
