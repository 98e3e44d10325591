using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is revealed.
    /// </summary>
    public class RevealEventDefine : EventDefine
    {
    }
}
