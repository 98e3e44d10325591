using MessagePack;
using TouhouHeartstone;

namespace TouhouCardEngine
{
    /// <summary>
    /// A player's answer to an <see cref="IRequest"/>. The unions let replays store them.
    /// </summary>
    [Union(0, typeof(InitReplaceResponse))]
    [Union(1, typeof(UseResponse))]
    [Union(2, typeof(AttackResponse))]
    [Union(3, typeof(TurnEndResponse))]
    [Union(4, typeof(SurrenderResponse))]
    [Union(5, typeof(DiscoverResponse))]
    public interface IResponse
    {
    }
}
