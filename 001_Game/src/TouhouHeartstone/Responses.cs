using System;
using MessagePack;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The ids of the starting cards to replace.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class InitReplaceResponse : Response
    {
        [Key(1)]
        public int[] cardsId { get; set; } = new int[0];
    }

    /// <summary>
    /// Uses the card at the position of the field (for a servant) with the targets.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class UseResponse : Response
    {
        [Key(1)]
        public int cardId { get; set; }
        [Key(2)]
        public int position { get; set; }
        [Key(3)]
        public int[] targetsId { get; set; } = new int[0];
    }

    /// <summary>
    /// The card attacks the target.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class AttackResponse : Response
    {
        [Key(1)]
        public int cardId { get; set; }
        [Key(2)]
        public int targetId { get; set; }
    }

    [Serializable]
    [MessagePackObject]
    public class TurnEndResponse : Response
    {
    }

    [Serializable]
    [MessagePackObject]
    public class SurrenderResponse : Response
    {
    }

    /// <summary>
    /// The chosen card's id, or the chosen card define's reference.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class DiscoverResponse : Response
    {
        [Key(1)]
        public int cardId { get; set; }
        [Key(2)]
        public DefineReference cardDefRef { get; set; }
    }
}
