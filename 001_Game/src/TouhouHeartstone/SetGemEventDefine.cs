using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The gems of a player are set.
    /// </summary>
    public class SetGemEventDefine : THHEventDefine
    {
        public SetGemEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<int>(VAR_VALUE));
        }
        protected override string logName => "设置灵力";
    }
}
