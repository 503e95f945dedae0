// Stands in for the phone's UI thread: one queue of main-thread work (BeginInvokeOnMainThread, timers, await continuations) that the command loop drains, and the idle test.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Stubs.Phone
{
    public static class MainThread
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> Work = new Queue<Action>();
        static readonly List<PhoneTimer> Timers = new List<PhoneTimer>();
        static readonly Dictionary<int, DateTime> Delays = new Dictionary<int, DateTime>();
        static readonly AutoResetEvent Signal = new AutoResetEvent(false);
        static int _http;
        static int _threadId = -1;
        static SynchronizationContext _context;
        // True in the work the main thread started (it flows into awaits, Task.Run and timers), so a
        // test host's or an in-process server's own Task.Delay does not count.
        static readonly AsyncLocal<bool> AppFlow = new AsyncLocal<bool>();

        // Exceptions thrown by main-thread work since the last command (shown on the screen).
        public static readonly List<Exception> Errors = new List<Exception>();

        public static bool IsMainThread => Environment.CurrentManagedThreadId == _threadId;
        internal static bool TickerOn;
        public static int HttpInFlight => _http;

        internal static void Init()
        {
            if (_context != null)
                return;
            _context = new PhoneContext();
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(l =>
            {
                if (l.Name == "HttpHandlerDiagnosticListener")
                    l.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _http);
                        else if (e.Key == "System.Net.Http.Response") { Interlocked.Decrement(ref _http); Signal.Set(); }
                    }), (name, a, b) => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }));
            new DelayTracker();
            PoolSamples.Enqueue((DateTime.UtcNow, PoolBusy()));
            new Thread(Sample) { IsBackground = true, Name = "phone: thread-pool sampler" }.Start();
        }

        public static void Post(Action action)
        {
            lock (Gate) Work.Enqueue(action);
            Signal.Set();
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback, bool ticker = false)
        {
            lock (Gate) Timers.Add(new PhoneTimer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback, Ticker = ticker });
            Signal.Set();
        }

        // Makes the calling thread the main thread, with the phone's synchronization context.
        internal static IDisposable Enter()
        {
            var oldId = _threadId;
            var oldContext = SynchronizationContext.Current;
            bool oldFlow = AppFlow.Value;
            _threadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(_context);
            AppFlow.Value = true;
            return new Leave(() => { _threadId = oldId; SynchronizationContext.SetSynchronizationContext(oldContext); AppFlow.Value = oldFlow; });
        }

        // Runs the queued work and the timers that are due; true when anything ran.
        public static bool RunPending()
        {
            bool ran = false;
            using (Enter())
            {
                while (true)
                {
                    Action next = null;
                    lock (Gate)
                    {
                        if (Work.Count > 0)
                            next = Work.Dequeue();
                        else
                        {
                            var now = DateTime.UtcNow;
                            var timer = Timers.Where(t => t.Due <= now).OrderBy(t => t.Due).FirstOrDefault();
                            if (timer != null)
                            {
                                Timers.Remove(timer);
                                next = () =>
                                {
                                    if (timer.Callback())
                                    {
                                        timer.Fired = true;
                                        timer.Due = DateTime.UtcNow + timer.Interval;
                                        lock (Gate) Timers.Add(timer);
                                    }
                                };
                            }
                        }
                    }
                    if (next == null)
                        return ran;
                    ran = true;
                    Execute(next);
                }
            }
        }

        internal static void Execute(Action action)
        {
            try { action(); }
            catch (Exception e) { Fail(e); }
        }

        internal static void Fail(Exception e)
        {
            lock (Errors) Errors.Add(e);
            Console.Error.WriteLine("[phone] unhandled: " + string.Join("\n", e.ToString().Split('\n').Take(12)));
        }

        // Something is still going on: queued work, a timer due within ~2 s, an animation, an HTTP
        // request, a Task.Delay or thread-pool work (the app's Task.Run before and after its requests).
        public static bool Busy => BusyWith() != null;

        // What keeps the phone busy, or null. Thread-pool threads that stay busy for seconds (a test
        // host's blocking reader, a server's loop) are the baseline: only work above it counts.
        public static string BusyWith()
        {
            lock (Gate)
            {
                if (Work.Count > 0)
                    return "main-thread work";
                if (TickerOn)
                    return "an animation";
                var soon = DateTime.UtcNow.AddSeconds(2);
                if (Timers.Any(t => !t.Fired && !t.Ticker && t.Due <= soon))
                    return "a timer";
            }
            lock (Delays)
                if (Delays.Values.Any(started => started > DateTime.UtcNow.AddSeconds(-30)))
                    return "a Task.Delay";
            if (_http > 0)
                return "an HTTP request";
            if (ThreadPool.PendingWorkItemCount > 0)
                return "queued thread-pool work";
            lock (PoolSamples)
                return PoolBusy() > PoolSamples.Min(p => p.busy) ? "thread-pool work" : null;
        }

        static readonly Queue<(DateTime at, int busy)> PoolSamples = new Queue<(DateTime, int)>();

        static int PoolBusy()
        {
            ThreadPool.GetAvailableThreads(out int free, out _);
            ThreadPool.GetMaxThreads(out int max, out _);
            return max - free;
        }

        // Samples the busy pool threads every 50 ms on a thread of its own; the least of the last
        // 3 s is the baseline.
        static void Sample()
        {
            while (true)
            {
                var now = DateTime.UtcNow;
                lock (PoolSamples)
                {
                    PoolSamples.Enqueue((now, PoolBusy()));
                    while (PoolSamples.Peek().at < now.AddSeconds(-3))
                        PoolSamples.Dequeue();
                }
                Thread.Sleep(50);
            }
        }

        // Drains the main thread until the phone is idle (or max has passed); layout runs the
        // platform's own pass (appearing pages, renderers) and answers true when it changed something.
        // The pass comes first, as a device shows the page that the last action brought up before
        // it runs later work (an answer from the network, say).
        public static bool RunUntilIdle(TimeSpan max, Func<bool> layout)
        {
            var end = DateTime.UtcNow + max;
            int quiet = 0;
            while (DateTime.UtcNow < end)
            {
                bool ran = false;
                using (Enter())
                    try { ran = layout(); } catch (Exception e) { Fail(e); }
                ran |= RunPending();
                if (ran || Busy)
                {
                    quiet = 0;
                    if (!ran) Signal.WaitOne(10);
                    continue;
                }
                if (++quiet >= 3)
                    return true;
                Signal.WaitOne(15);
            }
            Console.Error.WriteLine($"[phone] not idle after {max.TotalSeconds:0} s: {BusyWith() ?? "layout"}");
            return false;
        }

        // Runs the main thread for the given time, whatever happens.
        public static void RunFor(TimeSpan time, Func<bool> layout)
        {
            var end = DateTime.UtcNow + time;
            while (DateTime.UtcNow < end)
            {
                RunPending();
                using (Enter())
                    try { layout(); } catch (Exception e) { Fail(e); }
                Signal.WaitOne(10);
            }
        }

        class PhoneTimer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
            public bool Fired, Ticker;
        }

        class PhoneContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    MainThread.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        // Follows Task.Delay through the task library's own event source. Only the app's own delays
        // count: those begun on the main thread or in work it started (a host's delays elsewhere don't).
        class DelayTracker : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Threading.Tasks.TplEventSource")
                    EnableEvents(source, EventLevel.Informational, (EventKeywords)0x8);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "TraceOperationBegin" && (IsMainThread || AppFlow.Value) && e.Payload.Count > 1 && (e.Payload[1] as string) == "Task.Delay")
                    lock (Delays) Delays[(int)e.Payload[0]] = DateTime.UtcNow;
                else if (e.EventName == "TraceOperationEnd" && e.Payload.Count > 0)
                {
                    lock (Delays) Delays.Remove((int)e.Payload[0]);
                    Signal.Set();
                }
            }
        }

        class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnNext(T value) => _next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        class Leave : IDisposable
        {
            Action _action;
            public Leave(Action action) { _action = action; }
            public void Dispose() { _action?.Invoke(); _action = null; }
        }
    }

    // Forms' animation clock, ticking on the main thread while an animation runs.
    class PhoneTicker : Ticker
    {
        int _run;

        protected override void EnableTimer()
        {
            MainThread.TickerOn = true;
            int run = ++_run;
            MainThread.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (run != _run)
                    return false;
                SendSignals();
                return run == _run;
            }, ticker: true);
        }

        protected override void DisableTimer()
        {
            _run++;
            MainThread.TickerOn = false;
        }
    }
}
