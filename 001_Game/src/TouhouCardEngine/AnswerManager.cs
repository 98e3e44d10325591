using System;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// Keeps the requests the game asks the players and takes their responses.
    /// </summary>
    public class AnswerManager
    {
        /// <summary>
        /// Raised for every response a player gives, in the order they arrive.
        /// </summary>
        public event Action<IResponse> onResponse;
        /// <summary>
        /// The requests not answered yet.
        /// </summary>
        public IRequest[] getAllRequests()
        {
            throw new NotImplementedException();
        }
        public Task answer(int playerId, IResponse response)
        {
            throw new NotImplementedException();
        }
    }
}
