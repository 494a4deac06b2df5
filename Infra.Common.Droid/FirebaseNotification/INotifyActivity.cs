using Android.Content;
using System;

namespace Infra.FirebaseNotification.Droid
{
    /// <summary>
    /// An activity that hands on the intents it is started or resumed with, e.g. from a tapped
    /// notification.
    /// </summary>
    public interface INotifyActivity
    {
        event EventHandler<Intent> OnNewIntentEvent;
    }
}
