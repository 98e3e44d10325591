using System;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The ids of the starting cards to replace.
    /// </summary>
    [Serializable]
    public class InitReplaceResponse : Response
    {
        public int[] cardsId { get; set; } = new int[0];
    }

    /// <summary>
    /// Uses the card at the position of the field (for a servant) with the targets.
    /// </summary>
    [Serializable]
    public class UseResponse : Response
    {
        public int cardId { get; set; }
        public int position { get; set; }
        public int[] targetsId { get; set; } = new int[0];
    }

    /// <summary>
    /// The card attacks the target.
    /// </summary>
    [Serializable]
    public class AttackResponse : Response
    {
        public int cardId { get; set; }
        public int targetId { get; set; }
    }

    [Serializable]
    public class TurnEndResponse : Response
    {
    }

    [Serializable]
    public class SurrenderResponse : Response
    {
    }

    /// <summary>
    /// The chosen card's id, or the chosen card define's reference.
    /// </summary>
    [Serializable]
    public class DiscoverResponse : Response
    {
        public int cardId { get; set; }
        public DefineReference cardDefRef { get; set; }
    }
}
