using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player draws a card.
    /// </summary>
    public class DrawEventDefine : EventDefine
    {
    }
}
