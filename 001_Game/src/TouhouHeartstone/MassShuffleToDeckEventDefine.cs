using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are shuffled into the deck.
    /// </summary>
    public class MassShuffleToDeckEventDefine : EventDefine
    {
    }
}
