namespace TouhouCardEngine
{
    /// <summary>
    /// 触发器（动作图中的值类型）。
    /// </summary>
    public class TriggerGraph
    {
    }
}
