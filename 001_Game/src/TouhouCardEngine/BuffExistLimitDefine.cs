/*
 * Holds only data and does no counting itself.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 增益的存在时限：在triggerTime发生count次后移除。
    /// </summary>
    public class BuffExistLimitDefine
    {
        public EventTriggerTime triggerTime { get; set; }
        public int count { get; set; }
    }
}
