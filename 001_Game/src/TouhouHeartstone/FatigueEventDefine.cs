using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player takes fatigue damage.
    /// </summary>
    public class FatigueEventDefine : EventDefine
    {
    }
}
