using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine.Histories;

namespace TouhouCardEngine
{
    /// <summary>
    /// The trigger manager of a <see cref="CardEngine"/>: runs events as a tree (an event raised
    /// while another runs is its child), calls the triggers before and after each, and records the
    /// ended events and every change of the cards.
    /// </summary>
    public class TriggerManager : ITriggerManager
    {
        public event Action<IEventArg> onEventBefore;
        public event Action<IEventArg> onEventAfter;
        public IEventArg currentEvent { get; private set; }
        public IEventArg[] getRecordedEvents(bool includeCanceled, bool includeChildren)
        {
            lock (_records)
                return _records.Where(e => (includeCanceled || !e.isCanceled) && (includeChildren || e.parent == null)).ToArray();
        }
        public IEventArg[] getRecordedEventsOfDefine(EventReference eventRef, bool includeCanceled, bool includeChildren)
        {
            return getRecordedEvents(includeCanceled, includeChildren).Where(e => e.define?.getReference() == eventRef).ToArray();
        }
        public EventRecord[] getEventRecords()
        {
            return getRecordedEvents(false, false).Select(e => new EventRecord((EventArg)e)).ToArray();
        }
        public int getEventIndexBefore(IEventArg eventArg)
        {
            return eventArg is EventArg arg ? arg.startChangeIndex : changeCount;
        }
        /// <summary>
        /// Undoes on the snapshot the changes of its card recorded from stateIndex on, the newest
        /// first, so that it shows the card as it was when stateIndex changes had been recorded.
        /// </summary>
        public void revertChanges(IChangeable target, int stateIndex)
        {
            if (!(target is CardSnapshot snapshot))
                return;
            lock (_changes)
            {
                for (int i = _changes.Count - 1; i >= Math.Max(stateIndex, 0); i--)
                {
                    if (_changes[i].card == snapshot.card)
                        _changes[i].revert(snapshot);
                }
            }
        }

        #region Running events
        internal int changeCount
        {
            get
            {
                lock (_changes)
                    return _changes.Count;
            }
        }
        internal void recordChange(CardChange change)
        {
            lock (_changes)
                _changes.Add(change);
        }
        /// <summary>
        /// Runs the event: its before triggers, its action unless it is canceled, then its after
        /// triggers. runTriggers is called with the event at each of the two times.
        /// </summary>
        internal async Task<EventArg> doEvent(EventArg eventArg, Func<EventArg, Task> action, Func<EventArg, EventTriggerTimeType, Task> runTriggers)
        {
            var parent = currentEvent as EventArg;
            eventArg.parent = parent;
            if (parent != null)
                (parent.isActionDone ? parent.afterChildrenEvents : parent.beforeChildrenEvents).Add(eventArg);
            eventArg.state = EventState.Start;
            eventArg.startChangeIndex = changeCount;
            currentEvent = eventArg;
            try
            {
                onEventBefore?.Invoke(eventArg);
                await runTriggers(eventArg, EventTriggerTimeType.before);
                if (!eventArg.isCanceled && action != null)
                    await action(eventArg);
                eventArg.isActionDone = true;
                if (!eventArg.isCanceled)
                    await runTriggers(eventArg, EventTriggerTimeType.after);
            }
            finally
            {
                eventArg.state = EventState.End;
                eventArg.endChangeIndex = changeCount;
                // Events running at once (requests asked together) may end out of order: the
                // current event goes back to the nearest one not ended yet.
                if (currentEvent == eventArg)
                {
                    while (parent != null && parent.state == EventState.End)
                        parent = parent.parent as EventArg;
                    currentEvent = parent;
                }
                lock (_records)
                    _records.Add(eventArg);
            }
            onEventAfter?.Invoke(eventArg);
            return eventArg;
        }
        #endregion

        private readonly List<EventArg> _records = new List<EventArg>();
        private readonly List<CardChange> _changes = new List<CardChange>();
    }
}
