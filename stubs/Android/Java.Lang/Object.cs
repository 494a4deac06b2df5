// Stand-in for Android (Java.Lang.Object), written for this app from its callers.
using System;
using System.Threading;

namespace Java.Lang
{
    /// <summary>A Java peer: Handle is its (never zero) reference until it is disposed.</summary>
    public class Object : IDisposable
    {
        private static long _lastHandle;

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref _lastHandle));
        }

        public IntPtr Handle { get; private set; }

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
            Handle = IntPtr.Zero;
        }
    }
}
