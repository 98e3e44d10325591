/*
 * Stores one default for a named input port. For an extendable params input, paramIndex picks
 * which extension port it belongs to. Only value can change after construction.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 节点输入端口的默认值（端口没有连线时使用）。paramIndex为-1表示不是可变参数的端口。
    /// </summary>
    public class InputDefaultValue
    {
        public InputDefaultValue(string name, int paramIndex, object value)
        {
            this.name = name;
            this.paramIndex = paramIndex;
            this.value = value;
        }
        public override string ToString() => $"{name}[{paramIndex}]={value}";
        public string name { get; }
        public int paramIndex { get; }
        public object value { get; set; }
    }
}
