namespace TouhouCardEngineEditor
{
    /// <summary>
    /// Helpers of the editor collecting the value types of node ports.
    /// </summary>
    public static class ValueTypeCollectorUtility
    {
    }
}
