// Stand-in for Android's main (UI) thread, written for this app: one dedicated thread with its message queue.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The UI thread: runs posted work in order; awaits on it come back to it.</summary>
    internal sealed class UiThread : SynchronizationContext
    {
        internal static readonly UiThread Instance = new UiThread();
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        private UiThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        internal bool IsCurrent => Thread.CurrentThread == _thread;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (Action work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // An exception from posted work goes to HeadlessScreen.Report and the loop
                    // takes the next item, unlike Android, where an uncaught exception on the main
                    // thread ends the app.
                    HeadlessScreen.Report(e);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(_ =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, null);
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
