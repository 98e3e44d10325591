using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The armor of a card changes.
    /// </summary>
    public class SetArmorEventDefine : EventDefine
    {
    }
}
