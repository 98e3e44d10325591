using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The dead cards are checked and removed.
    /// </summary>
    public class UpdateDeathEventDefine : EventDefine
    {
    }
}
