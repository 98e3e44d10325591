namespace TouhouCardEngine
{
    /// <summary>
    /// Who can see a property of a buff changes.
    /// </summary>
    public class ChangeBuffPropVisibilityEventDefine : EventDefine
    {
    }
}
