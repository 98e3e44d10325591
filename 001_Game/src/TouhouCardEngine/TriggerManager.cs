using System;
using TouhouCardEngine.Histories;

namespace TouhouCardEngine
{
    /// <summary>
    /// The trigger manager of a <see cref="CardEngine"/>.
    /// </summary>
    public class TriggerManager : ITriggerManager
    {
        public event Action<IEventArg> onEventBefore;
        public event Action<IEventArg> onEventAfter;
        public IEventArg currentEvent { get; private set; }
        public IEventArg[] getRecordedEvents(bool includeCanceled, bool includeChildren)
        {
            throw new NotImplementedException();
        }
        public IEventArg[] getRecordedEventsOfDefine(EventReference eventRef, bool includeCanceled, bool includeChildren)
        {
            throw new NotImplementedException();
        }
        public EventRecord[] getEventRecords()
        {
            throw new NotImplementedException();
        }
        public int getEventIndexBefore(IEventArg eventArg)
        {
            throw new NotImplementedException();
        }
        public void revertChanges(IChangeable target, int stateIndex)
        {
            throw new NotImplementedException();
        }
    }
}
