using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// One animation of the battle table. The manager plays it inside an AnimationGroup; animations
    /// nested under this one by later events are kept in insertedAnims. Enumerating it yields the
    /// animation itself, then every animation nested in it, depth first. Its play coroutine runs one
    /// step per update, as Unity runs a coroutine: a yielded IEnumerator runs in place, null waits a
    /// frame and WaitForSeconds waits on the animation's own clock.
    /// </summary>
    public abstract class TableAnimation : IEnumerable<TableAnimation>
    {
        /// <summary>
        /// Seconds this animation has played.
        /// </summary>
        protected float _time;

        /// <summary>
        /// Seconds since the previous update of this animation.
        /// </summary>
        protected float _deltaTime;

        private bool _started;
        private bool _finished;
        private float _waitTime;
        private readonly Stack<IEnumerator> _routine = new Stack<IEnumerator>();
        private static readonly FieldInfo _waitSecondsField = typeof(WaitForSeconds).GetField("m_Seconds", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>
        /// The group this animation plays in; set by AnimationGroup.addToGroup.
        /// </summary>
        public AnimationGroup group { get; set; }

        /// <summary>
        /// Groups of animations of child events, played as part of this one.
        /// </summary>
        public List<AnimationGroup> insertedAnims { get; } = new List<AnimationGroup>();

        /// <summary>
        /// What the animation does, from its first update to its end.
        /// </summary>
        protected virtual IEnumerator play(BattleTableManager table)
        {
            yield break;
        }

        /// <summary>
        /// Advances the animation by deltaTime and returns true once it has finished.
        /// </summary>
        public virtual bool update(BattleTableManager table, float deltaTime)
        {
            if (_finished)
                return true;
            _deltaTime = deltaTime;
            _time += deltaTime;
            if (!_started)
            {
                _started = true;
                _routine.Push(play(table));
            }
            else if (_waitTime > 0)
            {
                _waitTime -= deltaTime;
                if (_waitTime > 0)
                    return false;
            }
            while (_routine.Count > 0)
            {
                IEnumerator top = _routine.Peek();
                if (!top.MoveNext())
                {
                    _routine.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _routine.Push(nested);
                    continue;
                }
                if (top.Current is WaitForSeconds wait)
                    _waitTime = (float)_waitSecondsField.GetValue(wait);
                return false;
            }
            _finished = true;
            return true;
        }

        public bool isStarted()
        {
            return _started;
        }

        public bool isFinished()
        {
            return _finished;
        }

        /// <summary>
        /// Brings the animation to its end state at once: its remaining steps run with an hour passing
        /// at each, at most 100 of them; whatever still waits after that is dropped.
        /// </summary>
        public void forceFinish(BattleTableManager table)
        {
            for (int i = 0; i < 100 && !update(table, 3600); i++)
            {
            }
            _routine.Clear();
            _finished = true;
        }

        /// <summary>
        /// The animations from the start of following that play in the same group as this one.
        /// </summary>
        public virtual IEnumerable<TableAnimation> getGroupedAnimations(IEnumerable<TableAnimation> following)
        {
            return Enumerable.Empty<TableAnimation>();
        }

        /// <summary>
        /// True while other, a later animation of the same group, has to wait for this one.
        /// </summary>
        public virtual bool blockAnimInGroup(TableAnimation other)
        {
            return false;
        }

        /// <summary>
        /// True when nextGroup may play while this animation is still playing.
        /// </summary>
        public virtual bool continueNextGroup(AnimationGroup nextGroup)
        {
            return false;
        }

        public IEnumerator<TableAnimation> GetEnumerator()
        {
            yield return this;
            foreach (AnimationGroup insertedGroup in insertedAnims)
            {
                foreach (TableAnimation insertedAnim in insertedGroup)
                {
                    foreach (TableAnimation anim in insertedAnim)
                    {
                        yield return anim;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
