namespace TouhouCardEngine
{
    /// <summary>
    /// 节点定义的种类。
    /// </summary>
    public enum NodeDefineType
    {
        /// <summary>
        /// 动作。
        /// </summary>
        Action,
        /// <summary>
        /// 函数。
        /// </summary>
        Function,
        /// <summary>
        /// 事件。
        /// </summary>
        Event,
        /// <summary>
        /// 行动，只有这种动作能够转换为事件。
        /// </summary>
        effect,
        /// <summary>
        /// 操作，控制输出不够时使用前一个控制输出。
        /// </summary>
        Operate,
        /// <summary>
        /// 筛选集合的节点（WhereActionDefine）。
        /// </summary>
        围,
    }
}
