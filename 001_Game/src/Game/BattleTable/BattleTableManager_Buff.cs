/*
 * Holds a localized format string that receives the card rating error.
 */
using MukioI18n;

namespace Game.BattleTable
{
    public partial class BattleTableManager
    {
        [TranslateMsg]
        public const string CARD_RATING_ERROR = "卡牌评分失败：{0}";
    }
}
