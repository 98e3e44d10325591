using System;
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game.BattleTable
{
    /// <summary>
    /// Animation of one engine event. startUpdate plays as soon as the animation starts;
    /// logicUpdate plays after the event has run, canceledUpdate instead when it was canceled.
    /// </summary>
    public abstract class EventAnimation : TableAnimation
    {
        public IEventArg eventArg { get; set; }

        /// <summary>
        /// The event's data as it was when the event started.
        /// </summary>
        public EventAnimStartData startData { get; set; }

        /// <summary>
        /// Called once the animation is made, before it is queued.
        /// </summary>
        public virtual void init(BattleTableManager table)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Called when the engine has finished the event.
        /// </summary>
        public virtual void postEvent(BattleTableManager table)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerator startUpdate(BattleTableManager table)
        {
            yield break;
        }

        public virtual IEnumerator logicUpdate(BattleTableManager table)
        {
            yield break;
        }

        public virtual IEnumerator canceledUpdate(BattleTableManager table)
        {
            yield break;
        }

        /// <summary>
        /// True while a variable changed by setVar has not been taken up by the animation yet.
        /// </summary>
        public bool isVarChanged()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Hands a new value of an event variable to the playing animation.
        /// </summary>
        public void setVar(string varName, object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ends the animation here if its event was canceled.
        /// </summary>
        protected void stopWhenCanceled(BattleTableManager table)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Waits until the event has completed.
        /// </summary>
        protected IEnumerator pauseWhileNotCompleted()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Animation of the events of the event define T. BattleTableManager.loadAnim registers every
    /// concrete subclass for its T.
    /// </summary>
    public abstract class EventAnimation<T> : EventAnimation
    {
    }
}
