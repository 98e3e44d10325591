namespace TouhouCardEngine
{
    /// <summary>
    /// A variable of a happening event is changed.
    /// </summary>
    public class SetEventVarEventDefine : EventDefine
    {
    }
}
