using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// Keeps the requests the game asks the players and takes their responses.
    /// </summary>
    public class AnswerManager
    {
        /// <summary>
        /// Raised for every response the game takes (a player's, or a timed out request's
        /// default), one at a time in the order they are taken: feeding them back in that order
        /// replays a game.
        /// </summary>
        public event Action<IResponse> onResponse;
        /// <summary>
        /// The requests not answered yet.
        /// </summary>
        public IRequest[] getAllRequests()
        {
            lock (_pending)
                return _pending.Select(p => p.request).ToArray();
        }
        /// <summary>
        /// Answers the first waiting request that asks the player and accepts the response. A
        /// response no request waits for is ignored.
        /// </summary>
        public Task answer(int playerId, IResponse response)
        {
            PendingRequest pending;
            lock (_pending)
            {
                pending = _pending.FirstOrDefault(p => p.request.playersId.Contains(playerId) && p.request.isValidResponse(playerId, response));
                if (pending == null)
                    return Task.CompletedTask;
                _pending.Remove(pending);
                if (response is Response r)
                    r.playerId = playerId;
                onResponse?.Invoke(response);
            }
            pending.completion.TrySetResult(response);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Asks the request's players and waits for the first valid response; after timeout seconds
        /// (none when 0 or less) the request's default response is taken.
        /// </summary>
        internal Task<IResponse> ask(Request request, float timeout)
        {
            var pending = new PendingRequest(request, timeout);
            lock (_pending)
                _pending.Add(pending);
            if (timeout > 0)
            {
                Task.Delay(TimeSpan.FromSeconds(timeout)).ContinueWith(_ =>
                {
                    var response = request.getDefaultResponse();
                    lock (_pending)
                    {
                        if (!_pending.Remove(pending))
                            return;
                        onResponse?.Invoke(response);
                    }
                    pending.completion.TrySetResult(response);
                });
            }
            return pending.completion.Task;
        }
        /// <summary>
        /// The timer of the waiting request, or null.
        /// </summary>
        internal ITimer getTimer(IRequest request)
        {
            lock (_pending)
                return _pending.FirstOrDefault(p => p.request == request);
        }
        class PendingRequest : ITimer
        {
            public PendingRequest(Request request, float time)
            {
                this.request = request;
                this.time = time;
            }
            public Request request { get; }
            public float time { get; }
            public float remainedTime => Math.Max(0, time - (float)_watch.Elapsed.TotalSeconds);
            public TaskCompletionSource<IResponse> completion { get; } = new TaskCompletionSource<IResponse>();
            readonly Stopwatch _watch = Stopwatch.StartNew();
        }
        readonly List<PendingRequest> _pending = new List<PendingRequest>();
    }
}
