/*
 * Declares the event raised when a card property's visibility for a player changes, with four
 * variables: the card, property name, player and invisible flag; getCard reads the card back.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// Who can see a property of a card changes.
    /// </summary>
    public class ChangeCardPropVisibilityEventDefine : EventDefine, ICardEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_PROP_NAME = "属性名称";
        public const string VAR_PLAYER = "玩家";
        public const string VAR_INVISIBLE = "不可见";
        public ChangeCardPropVisibilityEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<string>(VAR_PROP_NAME), var<Player>(VAR_PLAYER), var<bool>(VAR_INVISIBLE));
        }
        public Card getCard(IEventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
    }
}
