// Plain stand-in for the Android host: the main (UI) thread's loop. Work posted to it runs one item at a
// time on its own thread, delayed work when due; awaits there come back to it. As on Android, an exception
// left unhandled on the loop ends the app: the loop stops and Exited carries the exception.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    internal sealed class MainLoop
    {
        [ThreadStatic] static MainLoop current;

        readonly List<(long due, Action action)> queue = new List<(long, Action)>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly TaskCompletionSource<bool> exited = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        readonly Thread thread;
        bool stopped;

        public MainLoop()
        {
            thread = new Thread(Loop) { Name = "main", IsBackground = true };
            thread.Start();
        }

        // The loop of the calling thread (null off the main thread).
        public static MainLoop Current => current;

        public bool IsMainThread => Thread.CurrentThread == thread;

        public Task Exited => exited.Task;

        public void Post(Action action) => PostDelayed(TimeSpan.Zero, action);

        public void PostDelayed(TimeSpan delay, Action action)
        {
            lock (queue)
            {
                long due = clock.ElapsedMilliseconds + (long)delay.TotalMilliseconds;
                int i = queue.Count;
                while (i > 0 && queue[i - 1].due > due)
                    i--;
                queue.Insert(i, (due, action));
                Monitor.Pulse(queue);
            }
        }

        public void Stop()
        {
            lock (queue)
            {
                stopped = true;
                Monitor.Pulse(queue);
            }
            if (!IsMainThread)
                thread.Join();
        }

        void Loop()
        {
            current = this;
            SynchronizationContext.SetSynchronizationContext(new LoopContext(this));
            try
            {
                while (Next() is Action action)
                    action();
                exited.SetResult(true);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The app stopped: " + e);
                exited.SetException(e);
            }
        }

        Action Next()
        {
            lock (queue)
            {
                while (!stopped)
                {
                    long wait = queue.Count == 0 ? Timeout.Infinite : queue[0].due - clock.ElapsedMilliseconds;
                    if (wait <= 0 && queue.Count > 0)
                    {
                        Action action = queue[0].action;
                        queue.RemoveAt(0);
                        return action;
                    }
                    Monitor.Wait(queue, (int)wait);
                }
                return null;
            }
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly MainLoop loop;

            public LoopContext(MainLoop loop) => this.loop = loop;

            public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
