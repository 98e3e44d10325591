using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are discarded.
    /// </summary>
    public class MassDiscardEventDefine : EventDefine
    {
    }
}
