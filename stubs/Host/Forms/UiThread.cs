// Stands in for the phone's main (UI) thread and its looper: one thread runs the posted work in order,
// with a SynchronizationContext of its own so that awaits come back to it. It knows when it has nothing to do.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Skeleton.Mobile.Fenrilor.Host.Forms
{
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread thread;
        private int pending;

        public UiThread()
        {
            thread = new Thread(Run) { Name = "UI", IsBackground = true };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>
        /// Nothing is posted or running.
        /// </summary>
        public bool IsIdle => Volatile.Read(ref pending) == 0;

        /// <summary>
        /// Runs on the thread each time it has done all the work posted, as the looper's idle handlers do.
        /// </summary>
        public event Action Drained;

        /// <summary>
        /// Work posted after Quit is dropped, as a finished activity's looper drops it.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            if (!queue.IsAddingCompleted)
            {
                Interlocked.Increment(ref pending);
                queue.Add((d, state));
            }
        }

        /// <summary>
        /// Runs d on the UI thread and waits for it; an exception comes back to the caller.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
            error?.Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Lets the thread finish the work already posted, then end.
        /// </summary>
        public void Quit() => queue.CompleteAdding();

        public void Join() => thread.Join();

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                callback(state);
                if (Interlocked.Decrement(ref pending) == 0)
                {
                    Drained?.Invoke();
                }
            }
        }
    }
}
