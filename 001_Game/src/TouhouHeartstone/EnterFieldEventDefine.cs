using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card enters the field.
    /// </summary>
    public class EnterFieldEventDefine : EventDefine
    {
    }
}
