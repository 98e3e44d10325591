using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A buff is added to several cards.
    /// </summary>
    public class MassAddBuffEventDefine : EventDefine
    {
    }
}
