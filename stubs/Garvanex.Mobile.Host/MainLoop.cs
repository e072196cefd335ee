// Part of the phone host stand-in: the phone's main thread.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.PlatformServices;
using System.Threading;

namespace Garvanex.Mobile.Host
{
    /// <summary>
    /// The main thread's queue, run on the thread that calls RunUntilIdle. It counts the async void
    /// methods under way (commands, navigation handlers), so that idle means: nothing queued, none
    /// of them running, no Rx work pending on other threads (ReactiveWorkCounter), and a short
    /// quiet time.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private int operations;

        public Thread Thread { get; private set; } = Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>Called after each piece of work the loop runs.</summary>
        public event Action AfterWork;

        /// <summary>Runs queued work until the app is idle, or until max has passed.</summary>
        public void RunUntilIdle(TimeSpan quiet, TimeSpan max)
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            var total = Stopwatch.StartNew();
            var idle = Stopwatch.StartNew();
            while (total.Elapsed < max)
            {
                // Read before the queue: work handed back is queued before it stops being pending.
                var busy = Volatile.Read(ref operations) > 0 || ReactiveWorkCounter.Pending > 0;
                if (queue.TryTake(out var work, 20))
                {
                    work.Callback(work.State);
                    AfterWork?.Invoke();
                    idle.Restart();
                }
                else if (busy)
                {
                    idle.Restart();
                }
                else if (idle.Elapsed >= quiet)
                {
                    return;
                }
            }
        }

        /// <summary>Runs queued work for the given time, idle or not.</summary>
        public void RunFor(TimeSpan time)
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            var total = Stopwatch.StartNew();
            while (total.Elapsed < time)
            {
                if (queue.TryTake(out var work, 20))
                {
                    work.Callback(work.State);
                    AfterWork?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Rx's platform layer with its timers and work items counted. The app's Throttle hands its work
    /// to the thread pool, which then posts to the main thread, so the loop is idle only when none is
    /// pending. Installed before Rx's default scheduler is first used, which reads this layer once.
    /// </summary>
    public sealed class ReactiveWorkCounter : IPlatformEnlightenmentProvider, IConcurrencyAbstractionLayer
    {
        private static int pending;
        private readonly IPlatformEnlightenmentProvider platform;
        private readonly IConcurrencyAbstractionLayer layer;

        private ReactiveWorkCounter(IPlatformEnlightenmentProvider platform)
        {
            this.platform = platform;
            layer = platform.GetService<IConcurrencyAbstractionLayer>();
        }

        /// <summary>Timers and work items started and neither run to their end nor cancelled.</summary>
        public static int Pending => Volatile.Read(ref pending);

        public static void Install()
        {
            if (!(PlatformEnlightenmentProvider.Current is ReactiveWorkCounter))
                PlatformEnlightenmentProvider.Current = new ReactiveWorkCounter(PlatformEnlightenmentProvider.Current);
        }

        public T GetService<T>(params object[] args) where T : class
            => typeof(T) == typeof(IConcurrencyAbstractionLayer) ? (T)(object)this : platform.GetService<T>(args);

        public IDisposable StartTimer(Action<object> action, object state, TimeSpan dueTime)
        {
            var work = new Work(action);
            return work.Holding(layer.StartTimer(work.Run, state, dueTime));
        }

        public IDisposable QueueUserWorkItem(Action<object> action, object state)
        {
            var work = new Work(action);
            return work.Holding(layer.QueueUserWorkItem(work.Run, state));
        }

        public IDisposable StartPeriodicTimer(Action action, TimeSpan period) => layer.StartPeriodicTimer(action, period);

        public void Sleep(TimeSpan timeout) => layer.Sleep(timeout);

        public IStopwatch StartStopwatch() => layer.StartStopwatch();

        public bool SupportsLongRunning => layer.SupportsLongRunning;

        public void StartThread(Action<object> action, object state) => layer.StartThread(action, state);

        /// <summary>One timer or work item: pending until it has run or is cancelled, whichever comes first.</summary>
        private sealed class Work : IDisposable
        {
            private readonly Action<object> action;
            private IDisposable handle;
            private int started;

            public Work(Action<object> action)
            {
                this.action = action;
                Interlocked.Increment(ref pending);
            }

            public IDisposable Holding(IDisposable handle)
            {
                this.handle = handle;
                return this;
            }

            public void Run(object state)
            {
                if (Interlocked.Exchange(ref started, 1) != 0)
                    return;
                try
                {
                    action(state);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }

            public void Dispose()
            {
                handle?.Dispose();
                if (Interlocked.Exchange(ref started, 1) == 0)
                    Interlocked.Decrement(ref pending);
            }
        }
    }
}
