// Stand-in for the phone's UI thread (Android's main looper), which Xamarin.Forms runs on: a single-threaded
// SynchronizationContext that the phone host drains; await resumes on it, Device.StartTimer fires on it.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Headless
{
    public sealed class UiLoop : SynchronizationContext
    {
        sealed class TimerEntry { public DateTime Due; public TimeSpan Interval; public Func<bool> Callback; }

        readonly object _lock = new object();
        readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<TimerEntry> _timers = new List<TimerEntry>();
        int _pendingOperations;

        public static UiLoop Current { get; private set; }
        public Thread Thread { get; private set; }
        public List<Exception> Errors { get; } = new List<Exception>();
        public event Action<Exception> UnhandledException;

        public static UiLoop Install()
        {
            var loop = new UiLoop { Thread = Thread.CurrentThread };
            SetSynchronizationContext(loop);
            Current = loop;
            return loop;
        }

        public bool IsUiThread => Thread.CurrentThread == Thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock) { _queue.Enqueue((d, state)); Monitor.PulseAll(_lock); }
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread) { d(state); return; }
            var done = new ManualResetEventSlim();
            Exception error = null;
            Post(s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state);
            done.Wait();
            if (error != null) throw error;
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _pendingOperations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _pendingOperations);
            lock (_lock) Monitor.PulseAll(_lock);
        }

        public int PendingOperations => Volatile.Read(ref _pendingOperations);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_lock) { _timers.Add(new TimerEntry { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback }); Monitor.PulseAll(_lock); }
        }

        // Runs one queued item or one due timer; false when nothing was ready.
        bool RunOne()
        {
            (SendOrPostCallback, object) item = default;
            TimerEntry timer = null;
            lock (_lock)
            {
                if (_queue.Count > 0) item = _queue.Dequeue();
                else
                {
                    var now = DateTime.UtcNow;
                    foreach (var t in _timers) if (t.Due <= now && (timer == null || t.Due < timer.Due)) timer = t;
                    if (timer == null) return false;
                    _timers.Remove(timer);
                }
            }
            SetSynchronizationContext(this);
            try
            {
                if (timer == null) item.Item1(item.Item2);
                else if (timer.Callback())
                {
                    timer.Due = DateTime.UtcNow + timer.Interval;
                    lock (_lock) _timers.Add(timer);
                }
            }
            catch (Exception e) { Report(e); }
            return true;
        }

        /// <summary>
        /// Exceptions from queued work and timers are added to Errors and handed to
        /// UnhandledException, or printed when no handler is attached, and the loop keeps running;
        /// on the phone, an exception left unhandled on the main thread ends the app.
        /// </summary>
        void Report(Exception e)
        {
            if (e is AggregateException a && a.InnerExceptions.Count == 1) e = a.InnerException;
            Errors.Add(e);
            if (UnhandledException != null) UnhandledException(e);
            else Screen.Print($"[error] {e.GetType().Name}: {e.Message}");
        }

        void WaitForWork(DateTime limit)
        {
            lock (_lock)
            {
                if (_queue.Count > 0) return;
                var until = limit;
                foreach (var t in _timers) if (t.Due < until) until = t.Due;
                var wait = until - DateTime.UtcNow;
                if (wait > TimeSpan.Zero) Monitor.Wait(_lock, wait > TimeSpan.FromMilliseconds(200) ? TimeSpan.FromMilliseconds(200) : wait);
            }
        }

        // Drains queued work until nothing is queued and no async void handler is still running, or max has passed.
        // Repeating timers do not keep it busy. Returns true when idle was reached.
        public bool RunUntilIdle(TimeSpan max)
        {
            var limit = DateTime.UtcNow + max;
            while (true)
            {
                while (RunOne()) { }
                if (PendingOperations <= 0) return true;
                if (DateTime.UtcNow >= limit) return false;
                WaitForWork(limit);
            }
        }

        public void Run(Func<Task> work) => Run(async () => { await work(); return true; });

        public T Run<T>(Func<Task<T>> work)
        {
            if (!IsUiThread) throw new InvalidOperationException("UiLoop.Run must be called on the UI thread (the one that called Install)");
            SetSynchronizationContext(this);
            Task<T> task;
            try { task = work(); }
            catch (Exception e) { task = Task.FromException<T>(e); }
            while (!task.IsCompleted)
            {
                if (!RunOne()) WaitForWork(DateTime.UtcNow + TimeSpan.FromMilliseconds(200));
            }
            while (RunOne()) { }
            return task.GetAwaiter().GetResult();
        }
    }
}
