// Stand-in for Android (Android.App.Service, IntentService and their attributes), written for this app from its
// callers. The system (AndroidDevice) creates a started service and calls it on the main thread.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    /// <summary>The actions a receiver or service answers to.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2
    }

    public enum StartCommandFlags
    {
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
            => StartCommandResult.Sticky;

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>Handles its intents one at a time on its worker thread, then stops itself.</summary>
    public abstract class IntentService : Service
    {
        private readonly Queue<Intent> _intents = new Queue<Intent>();
        private bool _working;

        protected IntentService()
        {
        }

        protected abstract void OnHandleIntent(Intent intent);

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            lock (_intents)
            {
                _intents.Enqueue(intent);
                if (!_working)
                {
                    _working = true;
                    new Thread(Work) { IsBackground = true, Name = "IntentService[" + GetType().Name + "]" }.Start();
                }
            }
            return StartCommandResult.NotSticky;
        }

        private void Work()
        {
            SynchronizationContext.SetSynchronizationContext(new WorkerContext());
            while (true)
            {
                Intent intent;
                lock (_intents)
                {
                    if (_intents.Count == 0)
                    {
                        _working = false;
                        break;
                    }
                    intent = _intents.Dequeue();
                }
                try { OnHandleIntent(intent); }
                catch (Exception e) { HeadlessScreen.Report(e); }
            }
            AndroidDevice.StopService(this);
        }

        /// <summary>Continuations of the worker's async work run on the thread pool; their crashes are reported.</summary>
        private sealed class WorkerContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ =>
            {
                try { d(state); }
                catch (Exception e) { HeadlessScreen.Report(e); }
            });
        }
    }
}
