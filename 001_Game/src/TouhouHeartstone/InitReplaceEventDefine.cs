using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Players replace cards of their starting hand.
    /// </summary>
    public class InitReplaceEventDefine : EventDefine
    {
    }
}
