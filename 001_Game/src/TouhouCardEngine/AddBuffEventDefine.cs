namespace TouhouCardEngine
{
    /// <summary>
    /// A buff is added to a card.
    /// </summary>
    public class AddBuffEventDefine : EventDefine
    {
    }
}
