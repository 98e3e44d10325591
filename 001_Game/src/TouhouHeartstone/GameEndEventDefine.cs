/*
 * Defines the game-end event, which carries the winning players as an array.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game ends.
    /// </summary>
    public class GameEndEventDefine : THHEventDefine
    {
        public const string VAR_WINNERS = "获胜玩家";
        public GameEndEventDefine()
        {
            // The one variable is an array, so a single event can name more than one winner.
            setVariables(var<Player[]>(VAR_WINNERS));
        }
        protected override string logName => "游戏结束";
    }
}
