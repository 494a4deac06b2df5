/*
 * Runs the post-login and logout steps triggered by Prism events, and registers the device's push
 * token with the server. On Start_InitApp it compares the signed-in user with the cached settings
 * and wipes local caches when the user has changed. It then re-saves settings, token and dev
 * config and completes Settings.FinishInitAppTask. DoLogout completes
 * FinishClearResourceForLogoutTask on the UI thread. A "RegisterFirebaseTocken" MessagingCenter
 * message delivers a new token, which is sent to the server in the background. All subscriptions
 * are made in the constructor, so the service has to exist before those events are raised.
 */
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Infra.Common.Form.Models;
using Infra.Common.Helpers;
using Infra.MessageQueue;

using Prism.Events;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using Modules.Authentication.Adapter;

namespace AppSoatVe.Initialization.Services
{
    public class InitAppService : IInitAppService
    {
        IPageDialogService _pageDialogService;
        IEventAggregator _eventAggregator;
        IDataService _dataService;
        ICommonDataService _commonDataService;
        /// <summary>
        /// Static, so it is shared by all instances. Incoming tokens are compared with it to skip
        /// repeats, and it also serves as the lock object.
        /// </summary>
        static string Currenttoken = "";
        public InitAppService(
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IDataService dataService,
            ICommonDataService commonDataService
            )
        {
            _pageDialogService = pageDialogService;
            _dataService = dataService;
            _commonDataService = commonDataService;
            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<Start_InitApp>().Subscribe(InitAfterLogin);
            _eventAggregator.GetEvent<DoLogout>().Subscribe(CleanResourceForLogout, ThreadOption.UIThread);
            MessagingCenter.Subscribe<object, string>(this, "RegisterFirebaseTocken", async (sender, token) =>
            {
                await DangKyFireBase(token);
            });
        }

        void InitPushNotificationForUser()
        {
            var _userProfile = Settings.Current.UserProfile;
        }

        void InitAfterLogin()
        {
            try
            {
                var olddata = _dataService.GetSettings();
                // The token is read before ClearAll so it can be written back afterwards and
                // survive a user switch.
                var oldToken = _dataService.GetFirebaseToken();
                // With no cached settings the right side is null, so any non-null user name counts
                // as a change. In that case all cached data is dropped and a bare profile holding
                // only the two name fields replaces UserProfile.
                if (Settings.Current.UserName != olddata?.UserProfile?.UserName)
                {
                    _dataService.ClearAll();
                    _commonDataService.ClearData();
                    Settings.Current.UserProfile = new NhanVienModel
                    {
                        UserName = Settings.Current.UserName,
                        TenNV = Settings.Current.UserFullName,
                    };
                }
                olddata = null;
                _dataService.SaveSettings();
                _dataService.SaveFirebaseToken(oldToken);
                _dataService.SaveDevConfig();
                // Completes the task that callers await for initialisation. The catch instead
                // publishes a login error and completes the task with false.
                Settings.FinishInitAppTask.SetResult(true);
            }
            catch (Exception)
            {
                this._eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi khi khởi động ứng dụng");
                Settings.FinishInitAppTask.SetResult(false);
            }
        }

        public async Task<bool> CapNhatThietBiDangNhapAsync(string ClientID)
        {
            // The literal user name "Anonimous" skips registration and counts as success.
            if (Settings.Current.UserName == "Anonimous") return true;
            var request = new Infra.Common.Form.Models.ThemMoiDangKyThietBiModel()
            {
                MaCT = Settings.Current.UserProfile.MaCT,
                LoaiNV = (int)Settings.Current.UserProfile.LoaiNV.Value,
                ThietBiID = ClientID,
                UserName = Settings.Current.UserName,
                NhanVienID = Settings.Current.UserProfile.NhanVienID,
                LoaiThietBi = 1,
                UserID = Settings.Current.UserProfile.UserID
            };
            var response = await DatabaseApiAdapter.CapNhatThietBiDangNhapAsync(request, Settings.Current.AccessToken);
            // StatusCode 0 counts as success, and only then is the device id stored on the
            // profile.
            if (response.StatusCode == 0)
            {
                Settings.Current.UserProfile.ThietBiID = ClientID;
                return true;
            }
            return false;
        }

        private void HandleChatMessageAction(object sender, MessageRecord message)
        {
            _eventAggregator.GetEvent<MessageEvent>().Publish(message);
        }

        private Task DangKyFireBase(string token)
        {
            // Runs on a pool thread and waits on .Result while holding the lock, so the request
            // finishes before the lock is released.
            return Task.Run(() =>
            {
                lock (Currenttoken)
                {
                    if (!string.IsNullOrEmpty(token))
                    {
                        // A null or empty token, or one equal to Currenttoken, sends nothing.
                        // Otherwise the token is cached locally before the request, whatever the
                        // server answers.
                        if (token != Currenttoken)
                        {
                            _dataService.SaveFirebaseToken(token);
                            var request = new ThietBiFireBaseModel
                            {
                                ThietBiID = CrossDeviceInfo.Current.Id + "@" + Settings.Current.AppName,
                                FireBaseToken = token,
                            };
                            var response = DatabaseApiAdapter.DangKyThietBiFireBase(request).Result;
                            // Currenttoken is updated only when the server took the token.
                            if (response?.StatusCode == 0)
                            {
                                Currenttoken = token;
                            }

                        }
                    }
                }
            });
        }

        private void CleanResourceForLogout(bool kill_app)
        {
            try
            {
                // kill_app is passed straight through as the task result; no resource is released
                // here.
                Settings.FinishClearResourceForLogoutTask.SetResult(kill_app);
            }
            catch
            {
                Settings.FinishClearResourceForLogoutTask.SetResult(false);
            }
        }

        public void ReInitApp()
        {
            // Completes FinishInitAppTask with true without reading or saving any cache.
            Settings.FinishInitAppTask.SetResult(true);
        }
    }
}
