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
        /// <summary>
        /// Whether the asked player may answer the request with that response.
        /// </summary>
        internal virtual bool isValidResponse(int playerId, IResponse response)
        {
            return true;
        }
        /// <summary>
        /// The response taken when the request times out.
        /// </summary>
        internal abstract IResponse getDefaultResponse();
    }
}
