namespace TouhouCardEngine
{
    /// <summary>
    /// A card turns into another define.
    /// </summary>
    public class SetCardDefineEventDefine : EventDefine
    {
    }
}
