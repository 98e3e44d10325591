using System;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    [Serializable]
    public class InitReplaceResponse : Response
    {
    }

    [Serializable]
    public class UseResponse : Response
    {
    }

    [Serializable]
    public class AttackResponse : Response
    {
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
