namespace TouhouCardEngine
{
    /// <summary>
    /// An effect of a card or of a buff becomes active (Enable true) or inactive.
    /// </summary>
    public class EffectActivationEventDefine : EventDefine, IEffectEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_BUFF = "增益";
        public const string VAR_EFFECT = "效果";
        public const string VAR_ENABLE = "Enable";
        public EffectActivationEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<Buff>(VAR_BUFF), var<Effect>(VAR_EFFECT), var<bool>(VAR_ENABLE));
        }
        public Card getCard(EventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
        public Effect getEffect(EventArg eventArg) => eventArg.getVar<Effect>(VAR_EFFECT);
    }
}
