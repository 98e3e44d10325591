using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The maximum gems of a player are set.
    /// </summary>
    public class SetMaxGemEventDefine : EventDefine
    {
    }
}
