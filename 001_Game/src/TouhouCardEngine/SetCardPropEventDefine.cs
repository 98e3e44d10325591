namespace TouhouCardEngine
{
    /// <summary>
    /// A property of a card is set.
    /// </summary>
    public class SetCardPropEventDefine : EventDefine
    {
    }
}
