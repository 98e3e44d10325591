using System;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player chooses one of some cards.
    /// </summary>
    public class SelectCardEventDefine : EventDefine
    {
        public static Task<EventArg> doEvent(CardEngine game, Player player, Card[] cards, int count)
        {
            throw new NotImplementedException();
        }
    }
}
