using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game.BattleTable
{
    /// <summary>
    /// Animation shown for a request to a player.
    /// </summary>
    public abstract class RequestAnimation : TableAnimation
    {
        public IRequest request { get; set; }
    }

    /// <summary>
    /// Animation of the requests of type T. BattleTableManager.loadAnim registers every concrete
    /// subclass for its T.
    /// </summary>
    public abstract class RequestAnimation<T> : RequestAnimation
    {
    }
}
