using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is discarded from the hand.
    /// </summary>
    public class DiscardEventDefine : EventDefine
    {
    }
}
