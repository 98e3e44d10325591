using System;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game.BattleTable
{
    /// <summary>
    /// The data of an event as it was when the event started.
    /// </summary>
    public class EventAnimStartData
    {
        public EventAnimStartData(IEventArg eventArg)
        {
            this.eventArg = eventArg;
        }

        public IEventArg eventArg { get; }

        public T getVar<T>(string varName)
        {
            throw new NotImplementedException();
        }
    }
}
