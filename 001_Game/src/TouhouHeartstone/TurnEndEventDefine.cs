using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A turn ends.
    /// </summary>
    public class TurnEndEventDefine : EventDefine
    {
    }
}
