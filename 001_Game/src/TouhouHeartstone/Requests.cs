using System;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Asks the players to choose which of their starting cards they replace.
    /// </summary>
    [Serializable]
    public class InitReplaceRequest : Request
    {
    }

    /// <summary>
    /// Asks the players to choose one of some cards (by id) or card defines (by reference).
    /// </summary>
    [Serializable]
    public class DiscoverRequest : Request
    {
        public string title { get; set; }
        public int[] cardIdArray { get; set; }
        /// <summary>
        /// When set, the choice is among card defines rather than cards.
        /// </summary>
        public DefineReference[] cardRefArray { get; set; }
    }
}
