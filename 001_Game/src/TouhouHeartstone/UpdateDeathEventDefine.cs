using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The dead cards are checked and removed.
    /// </summary>
    public class UpdateDeathEventDefine : THHEventDefine
    {
        public UpdateDeathEventDefine()
        {
            setVariables(var<Card[]>(VAR_CARD));
        }
        protected override string logName => "死亡";
    }
}
