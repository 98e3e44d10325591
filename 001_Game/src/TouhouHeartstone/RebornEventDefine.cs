using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card comes back to life.
    /// </summary>
    public class RebornEventDefine : THHEventDefine
    {
        public RebornEventDefine()
        {
            setVariables(var<Card>(VAR_CARD));
        }
        protected override string template => "{1}复活了";
        protected override string logName => "复活";
    }
}
