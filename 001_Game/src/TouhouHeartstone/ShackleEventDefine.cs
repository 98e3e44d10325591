using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is shackled.
    /// </summary>
    public class ShackleEventDefine : EventDefine
    {
    }
}
