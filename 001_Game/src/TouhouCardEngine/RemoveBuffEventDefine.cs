namespace TouhouCardEngine
{
    /// <summary>
    /// A buff is removed from a card.
    /// </summary>
    public class RemoveBuffEventDefine : EventDefine, ICardEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_BUFF = "增益";
        public RemoveBuffEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<Buff>(VAR_BUFF));
        }
        public Card getCard(IEventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
    }
}
