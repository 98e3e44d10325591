using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A drawn card is burnt because the hand is full.
    /// </summary>
    public class BurnEventDefine : THHEventDefine
    {
        public BurnEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_CARD));
        }
        protected override string template => "{0}的手牌已满，{1}被爆掉了";
        protected override string logName => "爆牌";
    }
}
