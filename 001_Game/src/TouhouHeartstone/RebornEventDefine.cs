using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card comes back to life.
    /// </summary>
    public class RebornEventDefine : EventDefine
    {
    }
}
