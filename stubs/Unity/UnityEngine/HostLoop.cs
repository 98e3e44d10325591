// Stand-in for Unity's player loop. The start program and the tests drive it:
//   HostLoop.runFrame()            runs one frame: pending scene loads, Start of new scripts, posted
//                                  async continuations, Update, coroutines (yield null, WaitForSeconds
//                                  on the loop's clock, WaitUntil/WaitWhile, nested IEnumerator,
//                                  Coroutine, CustomYieldInstruction, AsyncOperation), Invoke timers,
//                                  LateUpdate, WaitForEndOfFrame, then the Destroy calls of the frame.
//                                  Time.time advances by HostLoop.frameTime (default 1/60 s) at the
//                                  start of each frame; Time.frameCount counts the frames run.
//   HostLoop.runFrames(n)          runs n frames.
//   HostLoop.runUntil(cond, timeoutSeconds = 60)
//                                  runs frames until cond() is true (checked before each frame),
//                                  resting 1 ms of real time between frames so other threads' work
//                                  (I/O, timers) goes on; returns false if the real-time timeout
//                                  passed first.
//   HostLoop.install()             makes the loop's SynchronizationContext current on the calling
//                                  thread (as Unity's main thread has it), so async continuations of
//                                  code called from there also come back in a later frame; the start
//                                  program calls it once. Script messages, coroutines and UnityEvent
//                                  listeners always run with it.
//   HostLoop.paced                 when true, each frame waits for real time to catch up with the clock.
//   HostLoop.quitRequested         set by Application.Quit().
// An exception thrown by one script's message is logged through Debug.LogException and the loop goes
// on. Script messages run with a SynchronizationContext that queues async continuations to the loop,
// as Unity's main thread does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class HostLoop
    {
        public static float frameTime = 1f / 60f;
        public static bool paced;
        public static bool quitRequested { get; internal set; }

        internal static float time;
        internal static float deltaTime;
        internal static int frameCount;
        internal static readonly Stopwatch realClock = Stopwatch.StartNew();

        static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        internal static readonly List<Action> frameEndActions = new List<Action>();
        internal static readonly List<Action> frameStartActions = new List<Action>();
        static readonly LoopSynchronizationContext _context = new LoopSynchronizationContext();
        static int _mainThreadId = -1;
        static bool _inFrame;

        public static void install()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        public static void runFrames(int n) { for (int i = 0; i < n; i++) runFrame(); }

        public static bool runUntil(Func<bool> condition, float timeoutSeconds = 60f)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < timeoutSeconds)
            {
                if (condition()) return true;
                runFrame();
                // Lets work on other threads (I/O, timers) go on between frames.
                if (!paced) Thread.Sleep(1);
            }
            return condition();
        }

        public static void runFrame()
        {
            if (_inFrame) throw new InvalidOperationException("runFrame called from inside a frame");
            _inFrame = true;
            if (_mainThreadId < 0) _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            try
            {
                deltaTime = frameTime;
                time += deltaTime;
                frameCount++;
                if (paced)
                {
                    double wait = time - realClock.Elapsed.TotalSeconds;
                    if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                foreach (Action a in frameStartActions.ToList()) { frameStartActions.Remove(a); guard(a); }

                // Start
                foreach (MonoBehaviour mb in _startQueue.ToList())
                {
                    _startQueue.Remove(mb);
                    if (!Object.isAlive(mb) || mb._started || !mb.isActiveAndEnabled) continue;
                    mb._started = true;
                    object r = Lifecycle.call(mb, "Start");
                    if (r is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                }

                // async continuations posted to the loop
                runInContext(_context.pump);

                // No FixedUpdate or physics step runs in a frame of this stub, unlike Unity's
                // player loop, so the FixedUpdate messages of scripts are never called.
                List<MonoBehaviour> scripts = liveScripts();
                foreach (MonoBehaviour mb in scripts)
                    if (mb._started && mb.isActiveAndEnabled) Lifecycle.call(mb, "Update");

                stepCoroutines(false);
                stepInvokes();
                foreach (Action a in frameEndActions.ToList()) guard(a);

                foreach (MonoBehaviour mb in scripts)
                    if (mb._started && mb.isActiveAndEnabled) Lifecycle.call(mb, "LateUpdate");

                stepCoroutines(true);
                processDestroys();
            }
            finally { _inFrame = false; }
        }

        static void guard(Action a)
        {
            runInContext(() => { try { a(); } catch (Exception e) { Debug.LogException(e); } });
        }

        static List<MonoBehaviour> liveScripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneManagement.SceneManager.allGameObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go._components)
                        if (c is MonoBehaviour mb && !mb._destroyed) list.Add(mb);
            return list;
        }

        /// <summary>Runs an action with the loop's SynchronizationContext current, as script code runs in Unity.</summary>
        internal static void runInContext(Action action)
        {
            SynchronizationContext old = SynchronizationContext.Current;
            if (ReferenceEquals(old, _context)) { action(); return; }
            SynchronizationContext.SetSynchronizationContext(_context);
            try { action(); }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        internal static void registerStart(MonoBehaviour mb)
        {
            if (!mb._started && !_startQueue.Contains(mb)) _startQueue.Add(mb);
        }

        // Destroy
        internal static void scheduleDestroy(Object obj, float at)
        {
            if (at < 0f) obj._destroyPending = true;
            _destroyQueue.Add((obj, at));
        }
        static void processDestroys()
        {
            foreach (var entry in _destroyQueue.ToList())
            {
                if (entry.at >= 0f && entry.at > time) continue;
                _destroyQueue.Remove(entry);
                Lifecycle.destroyNow(entry.obj);
            }
        }

        // Coroutines
        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            runInContext(() => c.advance());
            if (c.done) _coroutines.Remove(c);
            return c;
        }
        internal static void stopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.ToList())
                if (ReferenceEquals(c.owner, owner) && c.root == routine) c.stop();
        }
        internal static void stopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in _coroutines.ToList())
                if (ReferenceEquals(c.owner, owner) && (methodName == null || c.methodName == methodName)) c.stop();
        }
        static void stepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToList())
            {
                if (c.done) { _coroutines.Remove(c); continue; }
                if (!Object.isAlive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.stop(); _coroutines.Remove(c); continue; }
                if ((c.waiting is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.yieldedFrame == frameCount && !(c.waiting is WaitForEndOfFrame)) continue;
                if (!c.ready()) continue;
                runInContext(() => c.advance());
                if (c.done) _coroutines.Remove(c);
            }
        }

        // Invoke / InvokeRepeating
        class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; }
        internal static void invoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = owner, method = method, at = time + delay, repeat = repeat });
        }
        internal static void cancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }
        internal static bool isInvoking(MonoBehaviour owner, string method)
        {
            return _invokes.Any(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }
        static void stepInvokes()
        {
            foreach (InvokeEntry i in _invokes.ToList())
            {
                if (!Object.isAlive(i.owner)) { _invokes.Remove(i); continue; }
                if (i.at > time || !i.owner.gameObject.activeInHierarchy) continue;
                if (i.repeat > 0f) i.at += i.repeat; else _invokes.Remove(i);
                Lifecycle.call(i.owner, i.method);
            }
        }

        sealed class LoopSynchronizationContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue) _queue.Enqueue((d, state));
            }
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == _mainThreadId || _mainThreadId < 0) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() { return this; }
            public void pump()
            {
                int n;
                lock (_queue) n = _queue.Count;
                for (int i = 0; i < n; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue) item = _queue.Dequeue();
                    try { item.d(item.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal int yieldedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            _stack.Push(routine);
            string typeName = routine.GetType().Name;
            int lt = typeName.IndexOf('<'), gt = typeName.IndexOf('>');
            methodName = lt >= 0 && gt > lt ? typeName.Substring(lt + 1, gt - lt - 1) : null;
        }
        internal void stop() { done = true; _stack.Clear(); }

        internal bool ready()
        {
            object w = waiting;
            if (w == null) return true;
            if (w is WaitForSeconds) return HostLoop.time >= resumeAt;
            if (w is WaitForSecondsRealtime) return HostLoop.realClock.Elapsed.TotalSeconds >= resumeAt;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation op) return op.isDone;
            // A yielded Task holds the coroutine here until the task completes; Unity has no
            // special case for Task and resumes such a coroutine on the next frame.
            if (w is System.Threading.Tasks.Task t) return t.IsCompleted;
            // Any other yielded object, WaitForFixedUpdate included, resumes on the next frame
            // after Update; Unity resumes WaitForFixedUpdate only after the next physics step.
            return true;
        }

        /// <summary>Runs the coroutine until it waits on something not yet ready, or ends.</summary>
        internal void advance()
        {
            waiting = null;
            while (_stack.Count > 0)
            {
                IEnumerator e = _stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, owner); stop(); return; }
                if (done) return;
                if (!moved) { _stack.Pop(); continue; }
                object y = e.Current;
                if (y is CustomYieldInstruction || y is YieldInstruction || y == null || y is System.Threading.Tasks.Task)
                {
                    if (y is Coroutine c && c.done) continue;
                    waiting = y;
                    yieldedFrame = HostLoop.frameCount;
                    if (y is WaitForSeconds ws) resumeAt = HostLoop.time + ws.m_Seconds;
                    else if (y is WaitForSecondsRealtime wr) resumeAt = (float)HostLoop.realClock.Elapsed.TotalSeconds + wr.waitTime;
                    return;
                }
                if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                waiting = null;
                yieldedFrame = HostLoop.frameCount;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        readonly double _until;
        public WaitForSecondsRealtime(float time) { waitTime = time; _until = HostLoop.realClock.Elapsed.TotalSeconds + time; }
        public override bool keepWaiting { get { return HostLoop.realClock.Elapsed.TotalSeconds < _until; } }
    }

    /// <summary>Stand-in for UnityEngine.AsyncOperation: done when the work it stands for is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;
        internal float _progress;
        Action<AsyncOperation> _completed;
        public bool isDone { get { return _isDone; } }
        public float progress { get { return _isDone ? 1f : _progress; } }
        /// <summary>
        /// Stored but ignored in this stub: setting it to false does not hold isDone at false and
        /// progress at 0.9 as Unity does.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Stored but never read here, whereas Unity uses it to order pending async operations.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (_isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }
        internal void complete()
        {
            if (_isDone) return;
            _isDone = true;
            _progress = 1f;
            var c = _completed; _completed = null;
            if (c != null) HostLoop.runInContext(() => { try { c(this); } catch (Exception e) { Debug.LogException(e); } });
        }
    }
}
