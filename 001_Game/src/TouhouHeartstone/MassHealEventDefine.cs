using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are healed.
    /// </summary>
    public class MassHealEventDefine : EventDefine
    {
    }
}
