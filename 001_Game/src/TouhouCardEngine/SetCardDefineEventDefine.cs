/*
 * Declares the variables of the event in which a card takes on another card define, with a flag
 * for resetting the card. The card can be read back from an event arg.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// A card turns into another define.
    /// </summary>
    public class SetCardDefineEventDefine : EventDefine, ICardEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_DEFINE = "卡牌定义";
        public const string VAR_IS_RESET = "是否重置卡牌";
        public SetCardDefineEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<CardDefine>(VAR_DEFINE), var<bool>(VAR_IS_RESET));
        }
        public Card getCard(IEventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
    }
}
