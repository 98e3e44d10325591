using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card attacks another.
    /// </summary>
    public class AttackEventDefine : EventDefine
    {
    }
}
