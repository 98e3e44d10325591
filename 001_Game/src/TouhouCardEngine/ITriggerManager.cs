using System;
using TouhouCardEngine.Histories;

namespace TouhouCardEngine
{
    /// <summary>
    /// Runs the events of a game and records them.
    /// </summary>
    public interface ITriggerManager
    {
        /// <summary>
        /// Raised when an event starts, before its action runs.
        /// </summary>
        event Action<IEventArg> onEventBefore;
        /// <summary>
        /// Raised when an event's action has run.
        /// </summary>
        event Action<IEventArg> onEventAfter;
        /// <summary>
        /// The event being resolved now, or null.
        /// </summary>
        IEventArg currentEvent { get; }
        /// <summary>
        /// The recorded events, oldest first.
        /// </summary>
        IEventArg[] getRecordedEvents(bool includeCanceled, bool includeChildren);
        /// <summary>
        /// The recorded events of one event define, oldest first.
        /// </summary>
        IEventArg[] getRecordedEventsOfDefine(EventReference eventRef, bool includeCanceled, bool includeChildren);
        /// <summary>
        /// The records of the events, oldest first.
        /// </summary>
        EventRecord[] getEventRecords();
        /// <summary>
        /// The index of the last change recorded before the event started.
        /// </summary>
        int getEventIndexBefore(IEventArg eventArg);
        /// <summary>
        /// Undoes on the target the changes recorded after the given change index.
        /// </summary>
        void revertChanges(IChangeable target, int stateIndex);
    }
}
