/*
 * Declares the turn-start event; like the turn-end event, its single variable is a player.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A turn starts.
    /// </summary>
    public class TurnStartEventDefine : THHEventDefine
    {
        public TurnStartEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER));
        }
        protected override string logName => "回合开始";
    }
}
