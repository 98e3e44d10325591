/*
 * Lists the points in a game at which an edited rule logic can run.
 */
namespace TouhouHeartstone
{
    /// <summary>
    /// 游戏规则逻辑在游戏中执行的时机或用途。
    /// </summary>
    public enum GameRuleLogicType
    {
        GameStart,
        /// <summary>
        /// PlayerEnter and PlayerExit are the two types whose entry node gets a player output.
        /// </summary>
        PlayerEnter,
        PlayerExit,
        GameEnd,
        EventLogic,
        EndGameCondition,
        ValidLocation,
        RemoveDeathObject,
    }
}
