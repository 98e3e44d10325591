namespace TouhouCardEngine
{
    /// <summary>
    /// 规则（动作图中的值类型）。
    /// </summary>
    public abstract class Rule
    {
    }
}
