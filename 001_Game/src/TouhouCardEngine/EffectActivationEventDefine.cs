namespace TouhouCardEngine
{
    /// <summary>
    /// An effect of a card or of a buff becomes active.
    /// </summary>
    public class EffectActivationEventDefine : EventDefine
    {
    }
}
