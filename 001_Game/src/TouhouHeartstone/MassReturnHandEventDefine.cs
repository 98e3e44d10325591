using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards return to the hand.
    /// </summary>
    public class MassReturnHandEventDefine : EventDefine
    {
    }
}
