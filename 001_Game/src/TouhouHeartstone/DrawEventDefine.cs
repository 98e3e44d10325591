using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player draws a card.
    /// </summary>
    public class DrawEventDefine : THHEventDefine
    {
        public DrawEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_CARD));
        }
        protected override string template => "{0}抽到了{1}";
        protected override string logName => "抽卡";
        /// <summary>
        /// Only the drawing player sees what was drawn.
        /// </summary>
        protected override bool isCardVisibleTo(EventArg eventArg, Player viewer) => eventArg.getVar<Player>(VAR_PLAYER) == viewer;
        public override string localizeTemplateString(CardEngine game, EventArg eventArg, Player viewer) =>
            isCardVisibleTo(eventArg, viewer) ? template : "{0}抽了一张牌";
    }
}
