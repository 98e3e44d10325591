using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are sealed (silenced).
    /// </summary>
    public class MassSealEventDefine : THHEventDefine
    {
        public MassSealEventDefine()
        {
            setVariables(var<Card[]>(VAR_CARD));
        }
        protected override string logName => "群体封印";
    }
}
