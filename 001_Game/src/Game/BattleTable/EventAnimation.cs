using System;
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game.BattleTable
{
    /// <summary>
    /// Animation of one engine event. startUpdate plays as soon as the animation starts;
    /// logicUpdate plays after the event has run, canceledUpdate instead when it was canceled. The
    /// animations of the event's children, nested in insertedAnims, play after it, group by group.
    /// </summary>
    public abstract class EventAnimation : TableAnimation
    {
        private bool _varChanged;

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
        }

        /// <summary>
        /// Called when the engine has finished the event.
        /// </summary>
        public virtual void postEvent(BattleTableManager table)
        {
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

        protected override IEnumerator play(BattleTableManager table)
        {
            yield return startUpdate(table);
            yield return pauseWhileNotCompleted();
            if (eventArg.isCanceled)
            {
                yield return canceledUpdate(table);
            }
            else
            {
                IEnumerator logic = logicUpdate(table);
                // stopWhenCanceled ends the logic by throwing, as a return from the coroutine would.
                while (true)
                {
                    try
                    {
                        if (!logic.MoveNext())
                            break;
                    }
                    catch (AnimationStoppedException)
                    {
                        break;
                    }
                    yield return logic.Current;
                }
            }
            // Groups added while one plays are played too, in the order they came.
            for (int i = 0; i < insertedAnims.Count; i++)
            {
                AnimationGroup group = insertedAnims[i];
                group.update(table, _deltaTime);
                while (group.Count > 0)
                {
                    yield return null;
                    group.update(table, _deltaTime);
                }
            }
        }

        public override bool update(BattleTableManager table, float deltaTime)
        {
            bool finished = base.update(table, deltaTime);
            _varChanged = false;
            return finished;
        }

        /// <summary>
        /// True while a variable changed by setVar has not been taken up by the animation yet.
        /// </summary>
        public bool isVarChanged()
        {
            return _varChanged;
        }

        /// <summary>
        /// Hands a new value of an event variable to the playing animation; its next update takes it
        /// up through startData.
        /// </summary>
        public void setVar(string varName, object value)
        {
            startData.setVar(varName, value);
            _varChanged = true;
        }

        /// <summary>
        /// Ends the animation here if its event was canceled.
        /// </summary>
        protected void stopWhenCanceled(BattleTableManager table)
        {
            if (eventArg.isCanceled)
                throw new AnimationStoppedException();
        }

        /// <summary>
        /// Waits until the event has completed.
        /// </summary>
        protected IEnumerator pauseWhileNotCompleted()
        {
            while (eventArg.state != EventState.End)
                yield return null;
        }

        private sealed class AnimationStoppedException : Exception
        {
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
