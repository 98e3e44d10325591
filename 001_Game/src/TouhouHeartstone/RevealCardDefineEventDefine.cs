/*
 * Defines the event of a player showing a card define, with flags that hide it from that player or
 * from the opponent. In descriptions, the define itself stands as the event's card.
 */
using Game;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card define is shown to players.
    /// </summary>
    public class RevealCardDefineEventDefine : THHEventDefine
    {
        public const string VAR_DEFINE = "卡牌定义";
        public const string VAR_INVISIBLE_FOR_SELF = "自己不可见";
        public const string VAR_INVISIBLE_FOR_OPPONENT = "对手不可见";
        public RevealCardDefineEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<CardDefine>(VAR_DEFINE), var<bool>(VAR_INVISIBLE_FOR_SELF), var<bool>(VAR_INVISIBLE_FOR_OPPONENT));
        }
        protected override string template => "{0}展示了{1}";
        protected override string logName => "展示卡牌定义";
        public override DescribableCard getCard(CardEngine game, EventArg eventArg, Player viewer)
        {
            // When eventArg is null, this gives null and no lookup is made.
            var define = eventArg?.getVar<CardDefine>(VAR_DEFINE);
            // The describable card wraps a define, not a card, and it is null when there is no
            // define.
            return define == null ? null : new DescribableCard(define);
        }
    }
}
