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
        public int playerId { get; set; }
    }
}
