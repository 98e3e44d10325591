namespace UI
{
    /// <summary>
    /// Helpers of the fields of action nodes.
    /// </summary>
    public static class ActionNodeField
    {
    }
}
