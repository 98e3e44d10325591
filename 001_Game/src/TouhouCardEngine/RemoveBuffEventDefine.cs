namespace TouhouCardEngine
{
    /// <summary>
    /// A buff is removed from a card.
    /// </summary>
    public class RemoveBuffEventDefine : EventDefine
    {
    }
}
