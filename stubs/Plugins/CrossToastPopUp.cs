// Stand-in for Plugin.Toast: a toast goes to the device's screen. Shown toasts queue up in
// CrossToastPopUp.Toasts, in order, for the host's screen to print and for tests to read.
using System.Collections.Concurrent;
using Plugin.Toast.Abstractions;

namespace Plugin.Toast.Abstractions
{
    public enum ToastLength
    {
        Short
    }

    public interface IToastPopUp
    {
        void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short);
    }
}

namespace Plugin.Toast
{
    public static class CrossToastPopUp
    {
        /// <summary>Messages shown and not yet taken by the screen.</summary>
        public static ConcurrentQueue<string> Toasts { get; } = new ConcurrentQueue<string>();

        public static IToastPopUp Current { get; } = new ToastPopUp();

        class ToastPopUp : IToastPopUp
        {
            public void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short) =>
                Toasts.Enqueue(message);
        }
    }
}
