namespace TouhouCardEngine
{
    /// <summary>
    /// A property of a buff changes.
    /// </summary>
    public class BuffPropertyChangeEventDefine : EventDefine
    {
    }
}
