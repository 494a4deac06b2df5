/*
 * Xamarin.Forms page built from compiled XAML; its button asks the running process to close its
 * main window, and each appearance updates the status bar through a platform service.
 */
namespace AppSoatVe.Authentication.Views
{
    using System;
    using System.Diagnostics;
    using Infra.Common.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstTimeVerify : ContentPage
    {
        public FirstTimeVerify()
        {
            this.InitializeComponent();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Sends a close request to the process's main window instead of navigating to another
            // page.
            Process.GetCurrentProcess().CloseMainWindow();
        }

        protected override void OnAppearing()
        {
            // Runs before base.OnAppearing, so the status bar change is requested before Appearing
            // subscribers run.
            DependencyService.Get<ISoundService>().ChangeStatusBar();
            base.OnAppearing();
        }
    }
}
