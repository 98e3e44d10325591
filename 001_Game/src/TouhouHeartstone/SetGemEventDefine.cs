using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The gems of a player are set.
    /// </summary>
    public class SetGemEventDefine : EventDefine
    {
    }
}
