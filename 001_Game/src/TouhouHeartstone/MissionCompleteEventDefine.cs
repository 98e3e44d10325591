using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A mission is completed.
    /// </summary>
    public class MissionCompleteEventDefine : EventDefine
    {
    }
}
