/*
 * Saves profile edits and uploads a new avatar in the background, reporting each outcome as a
 * Prism event rather than through the returned task. A profile save that returns StatusCode 0 sets
 * Settings.Current.UserProfile and the cached name fields, then raises UpdateUserInfo. Any other
 * status raises the same event with Code "ERROR". An avatar update picks a photo on the main
 * thread, uploads it and raises UpdateUserAvatar with the new path or with an error.
 */
using Infra.Common.Form.Models;
using Modules.Authentication.Adapter;
using Prism.Events;
using Prism.Navigation;
using System.Threading.Tasks;
using Infra.PhotoCamera.Services;
using Xamarin.Forms;
using Prism.Services;
using Infra.Common.Helpers;
using System;
using Infra.Common.Events;
using Prism.Commands;
using Modules.Initialize.Events;
using AppSoatVe.Common.Helpers;

namespace AppSoatVe.Initialization.Services
{
    public class StaffProfileService : IStaffProfileService
    {
        private IEventAggregator _eventAggregator;
        private IMediaService _mediaService;
        private INavigationService _navigationService;

        public StaffProfileService(IEventAggregator eventAggregator,
            IMediaService mediaService,
            INavigationService navigationService)
        {
            _eventAggregator = eventAggregator;
            _mediaService = mediaService;
            _navigationService = navigationService;
        }

        public Task CapNhatThongTinNhanVien(NhanVienModel input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.CapNhatThongTinNhanVienAsync(input, Settings.Current.AccessToken);
                if (response.StatusCode == 0)
                {
                    // The name fields are read back from the profile just stored, so UserName and
                    // UserFullName follow the edited input.
                    Settings.Current.UserProfile = input;
                    Settings.Current.UserName = Settings.Current.UserProfile.UserName;
                    Settings.Current.UserFullName = Settings.Current.UserProfile.TenNV;
                    _eventAggregator.GetEvent<UpdateUserInfo>().Publish(new BackGrndMsg("UpdateUserInfo",
                                                                           "Finish update user infor", null));
                }
                else
                {
                    // The error message carries the server's response.Message as its text.
                    _eventAggregator.GetEvent<UpdateUserInfo>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });

        }

        public Task UpdateAvatar(NhanVienModel UserProfile, string source)
        {
            return Task.Run(async () =>
            {
                // The picker is started on the main thread. InvokeOnMainThreadAsync awaits the
                // picker's task and hands back its result, so results is the photo list.
                var results = await Device.InvokeOnMainThreadAsync(() =>
                {

                    // Any source other than "Camera" opens the gallery.
                    if (source == "Camera")
                        return _mediaService.TakePhotoCameraAsync(default(System.Threading.CancellationToken));
                    else
                        return _mediaService.PickPhotoGalleryAsync(default(System.Threading.CancellationToken));
                });
                // A null list ends the task without raising any event, so the view model shows
                // nothing.
                if (results == null) return;
                // Only the last item of the returned list is uploaded.
                var resp = results[results.Count - 1];
                // MaCT and FileAPIKey come from Settings.Current.UserProfile, not from the
                // UserProfile argument. A null or empty path counts as failure.
                string file_path = await MediaHelper.UploadImageAsyncNewV2(Settings.Current.UserProfile.MaCT,Settings.Current.UserProfile.FileAPIKey,resp);
                if (!string.IsNullOrEmpty(file_path))
                {
                    // Only the in-memory Avarta changes; the profile is not saved to the server
                    // here, and the path also travels as the event payload.
                    UserProfile.Avarta = file_path;
                    this._eventAggregator.GetEvent<UpdateUserAvatar>().Publish(new BackGrndMsg("Update Avatar","Upload Avatar success",UserProfile.Avarta));
                }    
                else
                    _eventAggregator.GetEvent<UpdateUserAvatar>().Publish(new BackGrndMsg("ERROR",
                                                                           "Có lỗi khi upload ảnh", null));

            });
        }
    }
}
