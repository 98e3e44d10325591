namespace Game
{
    public static partial class RoomDataPropName
    {
        /// <summary>
        /// 房间的游戏规则模式，getGameRuleMode的返回值
        /// </summary>
        public static class GameRuleMode
        {
            /// <summary>
            /// 私酿模式：卡组可以使用自定义卡
            /// </summary>
            public const int HOMEBREW = 1;
        }
    }
}
