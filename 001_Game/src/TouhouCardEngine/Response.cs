using System;
using MessagePack;

namespace TouhouCardEngine
{
    /// <summary>
    /// Base of the players' responses: the id of the player who answered.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class Response : IResponse
    {
        [Key(0)]
        public int playerId { get; set; }
    }
}
