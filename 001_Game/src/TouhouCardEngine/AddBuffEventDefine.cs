/*
 * An event define whose arguments carry the card, the buff define and the added buff, under the
 * names given by the constants.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// A buff is added to a card.
    /// </summary>
    public class AddBuffEventDefine : EventDefine, ICardEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_BUFF_DEFINE = "增益定义";
        public const string VAR_BUFF = "增益";
        public AddBuffEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<BuffDefine>(VAR_BUFF_DEFINE), var<Buff>(VAR_BUFF));
        }
        /// <summary>
        /// Reads the card variable from the event argument, which is how this event answers as a
        /// card event.
        /// </summary>
        public Card getCard(IEventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
    }
}
