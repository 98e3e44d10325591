using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards enter the field.
    /// </summary>
    public class MassEnterFieldEventDefine : EventDefine
    {
    }
}
