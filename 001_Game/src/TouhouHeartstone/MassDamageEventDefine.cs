using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards take damage.
    /// </summary>
    public class MassDamageEventDefine : EventDefine
    {
    }
}
