// Part of the phone host stand-in: the phone's main thread.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Garvanex.Mobile.Host
{
    /// <summary>
    /// The main thread's queue, run on the thread that calls RunUntilIdle. It counts the async void
    /// methods under way (commands, navigation handlers), so that idle means: nothing queued, none
    /// of them running, and a short quiet time for work that other threads hand back.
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
                if (queue.TryTake(out var work, 20))
                {
                    work.Callback(work.State);
                    AfterWork?.Invoke();
                    idle.Restart();
                }
                else if (Volatile.Read(ref operations) > 0)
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
}
