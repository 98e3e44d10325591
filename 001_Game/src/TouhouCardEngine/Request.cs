using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// Base of the game's requests: the ids of the players that are asked.
    /// </summary>
    [Serializable]
    public abstract class Request : IRequest
    {
        public int[] playersId { get; set; } = new int[0];
    }
}
