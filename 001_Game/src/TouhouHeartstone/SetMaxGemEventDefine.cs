using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The maximum gems of a player are set.
    /// </summary>
    public class SetMaxGemEventDefine : THHEventDefine
    {
        public SetMaxGemEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<int>(VAR_VALUE));
        }
        protected override string logName => "设置最大灵力";
    }
}
