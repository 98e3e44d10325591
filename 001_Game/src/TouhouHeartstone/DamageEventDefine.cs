using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards take damage.
    /// </summary>
    public class DamageEventDefine : EventDefine
    {
    }
}
