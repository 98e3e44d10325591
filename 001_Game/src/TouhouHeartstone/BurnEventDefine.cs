using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A drawn card is burnt because the hand is full.
    /// </summary>
    public class BurnEventDefine : EventDefine
    {
    }
}
