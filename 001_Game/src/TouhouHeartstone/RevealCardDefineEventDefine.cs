using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card define is shown to players.
    /// </summary>
    public class RevealCardDefineEventDefine : EventDefine
    {
    }
}
