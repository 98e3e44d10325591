/*
 * Classifies a port as carrying data or carrying control flow; the aliases add no separate kind.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 端口的种类。控制端口有几个别名（CONTROL、execution、Event），它们都等于Control。
    /// </summary>
    public enum PortType
    {
        Value,
        Control,
        CONTROL = Control,
        execution = Control,
        Event = Control,
    }
}
