using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Players replace cards of their starting hand.
    /// </summary>
    public class InitReplaceEventDefine : THHEventDefine
    {
        public const string VAR_REPLACED_CARDS = "替换的卡牌";
        public InitReplaceEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card[]>(VAR_REPLACED_CARDS));
        }
        protected override string logName => "初始手牌替换";
    }
}
