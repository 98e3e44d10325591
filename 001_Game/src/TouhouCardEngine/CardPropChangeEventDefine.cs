namespace TouhouCardEngine
{
    /// <summary>
    /// A property of a card changes.
    /// </summary>
    public class CardPropChangeEventDefine : EventDefine
    {
    }
}
