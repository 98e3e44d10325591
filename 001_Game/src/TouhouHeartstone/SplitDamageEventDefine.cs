using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Damage is split among cards.
    /// </summary>
    public class SplitDamageEventDefine : EventDefine
    {
    }
}
