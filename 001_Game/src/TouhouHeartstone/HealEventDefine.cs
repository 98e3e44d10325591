using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards are healed.
    /// </summary>
    public class HealEventDefine : EventDefine
    {
    }
}
