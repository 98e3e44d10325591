/*
 * Declares the turn-end event, which carries a single variable: the player.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A turn ends.
    /// </summary>
    public class TurnEndEventDefine : THHEventDefine
    {
        public TurnEndEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER));
        }
        protected override string logName => "回合结束";
    }
}
