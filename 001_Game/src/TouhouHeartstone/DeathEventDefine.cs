using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards die or are destroyed.
    /// </summary>
    public class DeathEventDefine : EventDefine
    {
    }
}
