using System;

namespace Game
{
    /// <summary>
    /// 表示雪花生成器
    /// </summary>
    public class SnowflakeGenerator
    {
        /// <summary>
        /// 基准时间
        /// </summary>
        static readonly DateTime startTime = new DateTime(2022, 11, 11, 0, 0, 0, 0);
        /// <summary>
        /// 时间戳所占的二进制位数
        /// </summary>
        const int timestampBits = 30;

        /// <summary>
        /// 时间戳的位掩码
        /// </summary>
        const int timestampMask = (1 << timestampBits) - 1;
        /// <summary>
        /// 玩家号所占的二进制位数
        /// </summary>
        const int playerKeyBits = 32;
        /// <summary>
        /// 玩家号在64位整数中的偏移
        /// </summary>
        const int playerKeyShift = 30;
        /// <summary>
        /// 玩家号的位掩码
        /// </summary>
        const long playerKeyMask = ((1L << playerKeyBits) - 1) << playerKeyShift;

        /// <summary>
        /// 玩家号
        /// </summary>
        public int playerKey;
        /// <summary>
        /// 上一次发生的时间戳
        /// </summary>
        long lastTimestamp = 0;

        /// <summary>
        /// 创建雪花生成器的一个新实例
        /// </summary>
        public SnowflakeGenerator(int playerKey) => this.playerKey = playerKey;


        /// <summary>
        /// 生成一个新的Id号
        /// </summary>
        /// <returns>新生成的Id号</returns>
        public long NewId()
        {
            // Whole seconds since startTime, so each generator yields at most one id per second.
            var timestamp = (long)(DateTime.Now - startTime).TotalSeconds;
            // Rejects a clock that moved backwards, which could otherwise repeat an earlier id.
            if (timestamp < lastTimestamp)
                throw new SnowflakeException("当前时间戳早于上一次生成时的时间戳。");
            if (timestamp == lastTimestamp)
                throw new SnowflakeException("尝试在生成的1秒冷却中再次生成一个Id。");

            // Updated only after both checks pass, so a failed call leaves the last timestamp as
            // it was.
            lastTimestamp = timestamp;
            // Bits 0–29 hold the timestamp and bits 30 to 61 hold playerKey. For example,
            // playerKey 3 and timestamp 100 give (3 << 30) | 100 = 3221225572. The masks keep the
            // low 30 bits of the timestamp, so timestamps past 2^30 - 1 seconds wrap around, and
            // the 32 bits of the key, so a negative key still gives a positive id.
            var id = (((long)playerKey << playerKeyShift) & playerKeyMask) | (timestamp & timestampMask);
            return id;
        }



        /// <summary>
        /// 从一个Id号中解析玩家号
        /// </summary>
        /// <param name="id">Id号</param>
        /// <returns>解析出的玩家号</returns>
        public static int GetPlayerKeyFromId(long id) => (int)((id & playerKeyMask) >> playerKeyShift);
        /// <summary>
        /// 从一个Id号中解析创建时间
        /// </summary>
        /// <param name="id">Id号</param>
        /// <returns>解析出的创建时间</returns>
        public static DateTime GetTimestampFromId(long id) => startTime.AddSeconds(id & timestampMask);
    }
}
