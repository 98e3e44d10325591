using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A turn starts.
    /// </summary>
    public class TurnStartEventDefine : EventDefine
    {
    }
}
