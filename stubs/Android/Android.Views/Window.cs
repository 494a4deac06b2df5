// Stand-in for Android (Android.Views: Window, View, ViewTreeObserver, MotionEvent), written for this app from its
// callers. A View here stands for a Forms element on screen (none for the window's decor view).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        TurnScreenOn = 0x200000
    }

    public class Window : Java.Lang.Object
    {
        internal Window()
        {
            DecorView = new View(this, null);
        }

        internal Binder Token { get; } = new Binder();
        internal ViewTreeObserver Observer { get; } = new ViewTreeObserver();
        internal Android.Graphics.Color StatusBarColor { get; private set; }
        internal WindowManagerFlags Flags { get; private set; }

        public View DecorView { get; }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public class View : Java.Lang.Object
    {
        private readonly Window _window;

        internal View(Window window, Xamarin.Forms.VisualElement element)
        {
            _window = window;
            Element = element;
        }

        internal Xamarin.Forms.VisualElement Element { get; }

        public IBinder WindowToken => _window.Token;

        public ViewTreeObserver ViewTreeObserver => _window.Observer;
    }

    /// <summary>Tells its listeners when the window's layout changed (the keyboard came or went).</summary>
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();

        internal ViewTreeObserver()
        {
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            lock (_listeners) _listeners.Add(listener);
        }

        internal void DispatchOnGlobalLayout()
        {
            IOnGlobalLayoutListener[] listeners;
            lock (_listeners) listeners = _listeners.ToArray();
            foreach (IOnGlobalLayoutListener listener in listeners) listener.OnGlobalLayout();
        }

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }
    }

    /// <summary>A tap on a Forms element; delivering it does what the tap does.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly Action _deliver;

        internal MotionEvent(Xamarin.Forms.VisualElement target, Action deliver)
        {
            Target = target;
            _deliver = deliver;
        }

        internal Xamarin.Forms.VisualElement Target { get; }

        internal void Deliver() => _deliver();
    }
}
