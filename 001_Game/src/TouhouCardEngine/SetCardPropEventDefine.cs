namespace TouhouCardEngine
{
    /// <summary>
    /// A property of a card is set (the obsolete name of a card property change).
    /// </summary>
    public class SetCardPropEventDefine : CardPropChangeEventDefine
    {

    }
}
