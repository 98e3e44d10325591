/*
 * Declares the event raised when a card's visibility for a player changes, carrying the card, the
 * player and a visible flag; getCard reads the card back.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// Who can see a card changes.
    /// </summary>
    public class ChangeCardVisibilityEventDefine : EventDefine, ICardEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_PLAYER = "玩家";
        public const string VAR_VISIBLE = "可见";
        public ChangeCardVisibilityEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<Player>(VAR_PLAYER), var<bool>(VAR_VISIBLE));
        }
        public Card getCard(IEventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
    }
}
