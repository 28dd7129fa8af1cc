// Stands in for Mono.Android's Android.OS (Bundle, IParcelable, Vibrator) and for the phone's main (UI) thread
// looper: MainThread is the queue the host program pumps.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>An object that can travel inside an Intent or a Bundle.</summary>
    public interface IParcelable
    {
    }

    /// <summary>Key/value state handed to activities (saved state, intent extras).</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet()
        {
            return _values.Keys;
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public object Get(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        internal void Put(string key, object value)
        {
            _values[key] = value;
        }
    }

    /// <summary>
    /// The phone's vibrator; nothing moves here, so each vibration is printed to the console.
    /// Get it with (Vibrator)context.GetSystemService(Context.VibratorService).
    /// </summary>
    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator()
        {
        }

        public void Vibrate(long milliseconds)
        {
            Console.WriteLine($"[Vibrate {milliseconds} ms]");
        }

        public void Cancel()
        {
        }
    }

    /// <summary>
    /// Stand-in for the main thread's looper. The host calls Attach() once on its own thread, which then is the UI
    /// thread: work posted from any thread (Device.BeginInvokeOnMainThread, RunOnUiThread, timers, await
    /// continuations of code started on it) waits in the queue until the host runs it with RunPending or RunUntilIdle.
    /// </summary>
    public static class MainThread
    {
        private static readonly Queue<Action> Queue = new Queue<Action>();
        private static Thread _thread;

        /// <summary>True on the attached thread; before Attach every thread counts as the main thread.</summary>
        public static bool IsMainThread => _thread == null || _thread == Thread.CurrentThread;

        public static void Attach()
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
        }

        public static void Post(Action action)
        {
            lock (Queue)
            {
                Queue.Enqueue(action);
                Monitor.PulseAll(Queue);
            }
        }

        /// <summary>Runs all queued work, also work queued meanwhile; returns how many items ran.</summary>
        public static int RunPending()
        {
            var count = 0;
            while (true)
            {
                Action action;
                lock (Queue)
                {
                    if (Queue.Count == 0)
                        return count;
                    action = Queue.Dequeue();
                }
                action();
                count++;
            }
        }

        /// <summary>Runs queued work until nothing new has arrived for <paramref name="quiet"/>, or until <paramref name="limit"/>
        /// has passed (work that polls never goes quiet); returns how many items ran.</summary>
        public static int RunUntilIdle(TimeSpan quiet, TimeSpan? limit = null)
        {
            var count = 0;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                count += RunPending();
                if (limit.HasValue && watch.Elapsed > limit.Value)
                    return count;
                lock (Queue)
                {
                    if (Queue.Count == 0 && !Monitor.Wait(Queue, quiet))
                        return count;
                }
            }
        }

        private sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainThread.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
