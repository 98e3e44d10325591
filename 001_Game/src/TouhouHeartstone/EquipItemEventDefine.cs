using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player equips an item.
    /// </summary>
    public class EquipItemEventDefine : EventDefine
    {
    }
}
