namespace Controllers
{
    /// <summary>
    /// Preset hints of property modifiers.
    /// </summary>
    public static class ModifierHintPresets
    {
    }
}
