using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card moves from a pile to another.
    /// </summary>
    public class MoveCardEventDefine : EventDefine
    {
    }
}
