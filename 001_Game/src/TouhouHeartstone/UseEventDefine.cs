using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player uses a card.
    /// </summary>
    public class UseEventDefine : EventDefine
    {
    }
}
