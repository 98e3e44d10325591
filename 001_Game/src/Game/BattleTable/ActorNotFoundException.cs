using System;
using TouhouCardEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Thrown when a card has no view on the table.
    /// </summary>
    public class ActorNotFoundException : Exception
    {
        public ActorNotFoundException(Card card) : base($"{card} has no view on the table")
        {
        }
    }
}
