namespace TouhouHeartstone
{
    /// <summary>
    /// 编辑器需要特别处理的内置动作的ID。
    /// </summary>
    public enum CardScriptActionType
    {
        /// <summary>
        /// 当前事件。
        /// </summary>
        GetEventArg = 108001,
        /// <summary>
        /// 获取事件变量。
        /// </summary>
        GetEventVariable = 108002,
        /// <summary>
        /// 转换事件类型。
        /// </summary>
        CastEvent = 108003,
        /// <summary>
        /// 转换事件类型（按事件类型给出事件后的变量）。
        /// </summary>
        GetAfterEvents = CastEvent,
    }
}
