using System;
using MessagePack;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    [Serializable]
    [MessagePackObject]
    public class InitReplaceResponse : Response
    {
    }

    [Serializable]
    [MessagePackObject]
    public class UseResponse : Response
    {
    }

    [Serializable]
    [MessagePackObject]
    public class AttackResponse : Response
    {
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
        [Key(0)]
        public int cardId { get; set; }
        [Key(1)]
        public DefineReference cardDefRef { get; set; }
    }
}
