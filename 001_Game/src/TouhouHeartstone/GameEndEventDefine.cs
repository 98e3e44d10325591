using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The game ends.
    /// </summary>
    public class GameEndEventDefine : EventDefine
    {
    }
}
