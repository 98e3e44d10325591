using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A faith duel: the players reveal cards and compare them.
    /// </summary>
    public class RevealDuelEventDefine : EventDefine
    {
    }
}
