using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards move.
    /// </summary>
    public class MassMoveCardEventDefine : EventDefine
    {
    }
}
