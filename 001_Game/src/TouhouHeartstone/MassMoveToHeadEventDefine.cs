using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards move to the delay area.
    /// </summary>
    public class MassMoveToHeadEventDefine : EventDefine
    {
    }
}
