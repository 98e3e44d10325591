namespace TouhouCardEngine
{
    /// <summary>
    /// Who can see a card changes.
    /// </summary>
    public class ChangeCardVisibilityEventDefine : EventDefine
    {
    }
}
