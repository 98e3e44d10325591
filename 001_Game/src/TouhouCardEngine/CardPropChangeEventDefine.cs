/*
 * Declares the event raised when a card property changes, with three variables: the card, the
 * property name and the new value; getCard reads the card back from an event argument.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// A property of a card changes.
    /// </summary>
    public class CardPropChangeEventDefine : EventDefine, ICardEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_PROP_NAME = "属性名称";
        public const string VAR_VALUE = "值";
        public CardPropChangeEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<string>(VAR_PROP_NAME), var<object>(VAR_VALUE));
        }
        public Card getCard(IEventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
    }
}
