using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is charged.
    /// </summary>
    public class BeChargedEventDefine : EventDefine
    {
    }
}
