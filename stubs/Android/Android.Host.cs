// Stand-in for the Android platform: the OS side that the host example drives. Shows what a
// person or the OS would see, one line each on standard output, and runs the main thread's queue.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Host
{
    public static class Os
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static int mainThreadId = -1;
        static int dueSoon;

        /// <summary>
        /// One line of what the screen, the speaker or the OS shows.
        /// </summary>
        public static void Show(string line)
        {
            lock (queue) { Console.Out.WriteLine(line); Console.Out.Flush(); }
        }

        /// <summary>
        /// Makes the calling thread the main (UI) thread: awaits on it come back through the queue.
        /// </summary>
        public static void BecomeMainThread()
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
        }

        public static bool IsMainThread => Environment.CurrentManagedThreadId == mainThreadId;

        public static void Post(Action action) => queue.Add(action);

        public static void PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0) { Post(action); return; }
            var soon = delayMillis <= 5000;
            if (soon) { Interlocked.Increment(ref dueSoon); }
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ =>
            {
                Post(action);
                if (soon) { Interlocked.Decrement(ref dueSoon); }
            });
        }

        /// <summary>
        /// Runs work on a worker thread; until it ends, the main queue waits for what it posts.
        /// </summary>
        public static void Background(Action work)
        {
            Interlocked.Increment(ref dueSoon);
            Task.Run(() =>
            {
                try { work(); }
                finally { Interlocked.Decrement(ref dueSoon); }
            });
        }

        /// <summary>
        /// Runs on the main thread, now when called from it, else through the queue.
        /// </summary>
        public static void RunOnMain(Action action)
        {
            if (IsMainThread) { action(); } else { Post(action); }
        }

        /// <summary>
        /// Runs the queued work on the calling (main) thread until nothing has come for idleMillis
        /// and no post is due within five seconds.
        /// </summary>
        public static void Pump(int idleMillis = 300)
        {
            Action action;
            while (queue.TryTake(out action, idleMillis) || (Volatile.Read(ref dueSoon) > 0 && queue.TryTake(out action, 5500)))
            {
                try { action(); }
                catch (Exception ex) { Crash(ex); }
            }
        }

        /// <summary>
        /// An exception that nothing caught (main queue, AsyncTask, page script): the default uncaught-exception
        /// handler gets it, then it shows.
        /// </summary>
        public static void Crash(Exception ex)
        {
            Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(Java.Lang.Thread.CurrentThread(), ex as Java.Lang.Throwable ?? new Java.Lang.Throwable(ex.ToString()));
            Show("CRASH " + ex);
        }

        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Os.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => RunOnMain(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
