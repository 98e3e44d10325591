namespace TouhouCardEngine
{
    /// <summary>
    /// Who can see a property of a card changes.
    /// </summary>
    public class ChangeCardPropVisibilityEventDefine : EventDefine
    {
    }
}
