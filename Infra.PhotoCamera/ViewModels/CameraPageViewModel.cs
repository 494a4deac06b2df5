/*
 * View model for the CameraPage route. It adds nothing to BaseViewModel, and capture results reach
 * MediaService through CameraPage.CaptureImageTask instead.
 */
using Infra.Common.ViewModels;
using Prism.Navigation;
namespace Infra.PhotoCamera.ViewModels
{
    public class CameraPageViewModel : BaseViewModel
    {
        public CameraPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

        }
    }
}
