using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are sealed (silenced).
    /// </summary>
    public class MassSealEventDefine : EventDefine
    {
    }
}
