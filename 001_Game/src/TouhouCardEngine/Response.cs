using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// Base of the players' responses: the id of the player who answered.
    /// </summary>
    [Serializable]
    public class Response : IResponse
    {
        public int playerId { get; set; }
    }
}
