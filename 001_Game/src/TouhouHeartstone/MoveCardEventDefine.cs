/*
 * Defines the event of one card moving between piles, with the source pile, the destination pile,
 * a position and whether the move succeeded.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card moves from a pile to another.
    /// </summary>
    public class MoveCardEventDefine : THHEventDefine
    {
        public const string VAR_FROM_PILE = "源牌堆";
        public const string VAR_TO_PILE = "目标牌堆";
        public const string VAR_POSITION = "位置";
        public const string VAR_SUCCESS = "是否成功";
        public MoveCardEventDefine()
        {
            // The success flag travels with the event, so handlers can tell whether the card
            // really moved.
            setVariables(var<Card>(VAR_CARD), var<Pile>(VAR_FROM_PILE), var<Pile>(VAR_TO_PILE), var<int>(VAR_POSITION), var<bool>(VAR_SUCCESS));
        }
        protected override string logName => "卡牌移动";
    }
}
