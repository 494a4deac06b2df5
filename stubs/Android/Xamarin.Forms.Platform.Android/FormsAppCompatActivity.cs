// Stand-in for Xamarin.Forms' Android platform (FormsAppCompatActivity, ContextExtensions), written for this app from
// its callers: the activity that shows a Forms application on the headless screen.
using System;
using System.Linq;
using Android.App;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Application _application;
        private bool _started;

        /// <summary>Shows the application (the headless screen follows it from its construction on).</summary>
        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
        }

        /// <summary>As the Forms platform does: the top modal page, else the main page, handles Back (a NavigationPage
        /// pops, an open flyout closes); a modal page that doesn't is popped; else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            Page modal = _application?.NavigationProxy.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) _application.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }

        /// <summary>On screen: the application starts the first time, resumes later.</summary>
        internal override void PerformResume()
        {
            base.PerformResume();
            if (_application == null) return;
            if (_started) _application.SendResume();
            else _application.SendStart();
            _started = true;
        }

        internal override void PerformPause()
        {
            base.PerformPause();
            _application?.SendSleep();
        }
    }

    public static class ContextExtensions
    {
        /// <summary>The activity the context belongs to (null for the application and services).</summary>
        public static Activity GetActivity(this Context self) => self as Activity;
    }
}
