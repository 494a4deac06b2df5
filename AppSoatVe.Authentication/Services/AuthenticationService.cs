/*
 * Runs the app's login, logout, password change and device registration flows on top of
 * DatabaseApiAdapter, keeping session state in the shared Settings.Current and persisting it
 * through IDataService. Most methods report their outcome through Prism events rather than return
 * values: LoginErrorEvent carries user-facing error text, while ChangePassEvent,
 * FinishInformNewDeviceEvent and FinishChangePassWordEvent signal the background operations. The
 * login methods write the user name and tokens into Settings.Current, and logout clears them
 * through IDataService.CleanSettings. Logout runs when DoLogout is published, and doLogin restores
 * a cached session at startup from local storage alone.
 */
using AppSoatVe.Authentication.Adapter;
using AppSoatVe.Authentication.Events;
using AppSoatVe.Authentication.Models;
using AppSoatVe.Common.Configuration;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.DTO;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace AppSoatVe.Authentication.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        IEventAggregator _eventAggregator;
        IDataService _dataService;
        ICommonDataService _commonDataService;

        public AuthenticationService(IEventAggregator eventAggregator, IDataService dataService, ICommonDataService commonDataService)
        {
            _eventAggregator = eventAggregator;
            // Subscribes on a background thread with keepSubscriberReferenceAlive false, so Prism
            // holds only a weak reference to this handler and the subscription lasts while the
            // service instance is alive. The bool payload of DoLogout becomes kill_app.
            _eventAggregator.GetEvent<DoLogout>().Subscribe(Logout, ThreadOption.BackgroundThread, false);

            _dataService = dataService;
            _commonDataService = commonDataService;
        }

        /// <summary>
        /// Being async void, exceptions here cannot reach the DoLogout publisher, so the catch
        /// below is their only handler.
        /// </summary>
        public async void Logout(bool kill_app)
        {
            try
            {
                ResponseDetail<LogoutOutput> result = await DatabaseApiAdapter.LogoutOld(Settings.Current.UserName, Settings.Current.AccessToken);

                // Local state is cleared only when the call succeeds with StatusCode 0, Data is
                // present and Data.Status is 0; a non-zero Data.Status publishes an error and
                // keeps the tokens.
                if (result.StatusCode == 0 && result.Data != null)
                {
                    if (result.Data.Status != 0)
                    {
                        _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng xuất. Vui lòng thử lại sau ít phút");
                        return;
                    }

                    // Nulls the stored tokens and saves, then clears common data; after this,
                    // doLogin finds no tokens and returns false.
                    _dataService.CleanSettings();
                    _commonDataService.ClearData();
                    if (kill_app)
                    {
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                        return;
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng xuất. Vui lòng thử lại sau ít phút");
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the network call, ends the process whether or
                // not kill_app was set.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        public bool doLogin()
        {
            // Dev config is loaded first so any cached URL overrides are in Configuration before
            // the session is restored and any request is made.
            _dataService.GetDevConfig();

            var settingInfo = _dataService.GetSettings();
            if (settingInfo != null)
            {
                // A session is restorable only when all four of UserName, DeviceID, AccessToken
                // and RefreshToken are non-empty; after CleanSettings the tokens are null, so this
                // test fails.
                if (!string.IsNullOrEmpty(settingInfo.UserName) && !string.IsNullOrEmpty(settingInfo.DeviceID) &&
                    !string.IsNullOrEmpty(settingInfo.AccessToken) && !string.IsNullOrEmpty(settingInfo.RefreshToken))
                {
                    Settings.Current = settingInfo;
                    Settings.Current.UserProfile.ThietBiID = null;//reset back
                    settingInfo = null;
                    return true;
                }

                // An incomplete cached record still becomes Settings.Current, so fields such as
                // UserName are kept while the method returns false; with no cache at all,
                // Settings.Current is left as it was.
                Settings.Current = settingInfo;
            }

            return false;
        }

        /// <summary>
        /// On StatusCode 0 it publishes ChangePassEvent; on any other status it publishes nothing,
        /// so subscribers hear only of success. An exception faults the returned Task instead of
        /// publishing.
        /// </summary>
        public Task ChangePassword(string userID, string matKhauMoi, string maCT)
        {
            return Task.Run(async () =>
            {
                ResponseDetail<bool> result = await DatabaseApiAdapter.ChangePasswordAsync(userID, matKhauMoi, maCT, Settings.Current.AccessToken);
                if (result.StatusCode == 0)
                {
                    _eventAggregator.GetEvent<ChangePassEvent>().Publish();
                    return;
                }
                return;
            });
        }

        /// <summary>
        /// Requests tokens with the password grant, using the client ID and secret from
        /// SystemConfig. Returns true and stores the user name and both tokens only when the
        /// transport succeeds and the reply has no error; "invalid_grant" gets its own message, and
        /// every other failure, including an exception such as a null Data, publishes the generic
        /// message and returns false.
        /// </summary>
        public async Task<bool> LoginKeyCloakAsync(string _username, string _password)
        {
            try
            {
                string access_token = "";

                var login_input = new LoginInfo()
                {
                    client_id = SystemConfig.AppKeyCloak_ClientID,
                    client_secret = SystemConfig.AppKeyCloak_SecretKey,
                    username = _username,
                    password = _password,
                    grant_type = "password",
                };

                var result = await DatabaseApiAdapter.Login(login_input, access_token);

                if (result.StatusCode == 0)
                {
                    if (result.Data.error == null)
                    {
                        Settings.Current.UserName = _username;
                        Settings.Current.AccessToken = result.Data.access_token;
                        Settings.Current.RefreshToken = result.Data.refresh_token;
                        return true;
                    }
                    else
                    {
                        if (result.Data.error == "invalid_grant")
                        {
                            _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Sai tên đăng nhập hoặc mật khẩu, vui lòng kiểm tra lại");
                            return false;
                        }

                        _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng nhập. Vui lòng thử lại sau ít phút");
                        return false;
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng nhập. Vui lòng thử lại sau ít phút");
                    return false;
                }
            }
            catch
            {
                _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng nhập. Vui lòng thử lại sau ít phút");
                return false;
            }

        }

        /// <summary>
        /// Logs in through the account API with DeviceSecret left null. The user name passed
        /// alongside is the one already in Settings.Current, read before it is overwritten from the
        /// response.
        /// </summary>
        public async Task<bool> LoginOld(string userName, string password, string deviceID)
        {
            try
            {
                var result = await DatabaseApiAdapter.LoginOld(new LoginInput()
                {
                    UserName = userName,
                    Password = password,
                    DeviceKey = deviceID,
                    DeviceSecret = (string)null
                }, Settings.Current.UserName, "");

                if (result.StatusCode == 0)
                {
                    if (result.Data != null)
                    {
                        Settings.Current.UserName = result.Data.userName;
                        Settings.Current.UserFullName = result.Data.displayName;
                        // Joins the prefix, userClientId and access_token with no separators, e.g.
                        // userClientId "abc" and access_token "xyz" give "Bearer abcxyz".
                        Settings.Current.AccessToken = "Bearer " + result.Data.userClientId + result.Data.access_token;
                        Settings.Current.RefreshToken = result.Data.refresh_token;
                        Settings.Current.ChucDanhID = 1;
                        Settings.Current.MaCT = result.Data.MaCT;
                        return true;
                    }

                    _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng nhập. Vui lòng thử lại sau ít phút");
                    return false;
                }
                else if (result.StatusCode == 5066)
                {
                    _eventAggregator.GetEvent<LoginErrorEvent>().Publish(result.Message);
                    return false;
                }
                else if (result.StatusCode == 5068)
                {
                    _eventAggregator.GetEvent<LoginErrorEvent>().Publish(result.Message);
                    return false;
                }
                else
                {
                    _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng nhập. Vui lòng thử lại sau ít phút");
                    return false;
                }
            }
            catch(Exception)
            {
                _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi trong quá trình đăng nhập. Vui lòng thử lại sau ít phút");
                return false;
            }
        }

        /// <summary>
        /// Publishes FinishInformNewDeviceEvent on both outcomes: "SUCCESS" with the returned data
        /// when StatusCode is 0 and Data is present, otherwise "ERROR" with the server Message and
        /// null data. It runs on a pool thread, so subscribers get the event off the caller's
        /// thread unless they subscribe with another thread option.
        /// </summary>
        public Task InformNewDeviceAsync(DeviceInfoInput input)
        {
            return Task.Run(async () =>
            {

                ResponseDetail<DeviceInfoNew> result = await DatabaseApiAdapter.InformNewDeviceAsync(input, Infra.Common.Helpers.Settings.Current.UserName, Settings.Current.AccessToken);

                if (result.StatusCode == 0 && result.Data != null)
                {
                    _eventAggregator.GetEvent<FinishInformNewDeviceEvent>().Publish(new BackGrndMsg("SUCCESS", "Đăng kí thiết bị thành công", result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishInformNewDeviceEvent>().Publish(new BackGrndMsg("ERROR", result.Message, null));
                }

                result = null;
                return;
            });
        }

         /// <summary>
         /// Same pattern as InformNewDeviceAsync, reporting through FinishChangePassWordEvent; a
         /// thrown exception faults the returned Task and publishes nothing.
         /// </summary>
         public Task ChangePasswordOld(ChangePasswordInput input)
        {
            return Task.Run(async () =>
            {

                ResponseDetail<ChangePasswordData> result = await DatabaseApiAdapter.ChangePasswordOldAsync(input, Settings.Current.UserName, Settings.Current.AccessToken);

                if (result.StatusCode == 0 && result.Data != null)
                {
                    _eventAggregator.GetEvent<FinishChangePassWordEvent>().Publish(new BackGrndMsg("SUCCESS", "Thay đổi mật khẩu thành công", result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishChangePassWordEvent>().Publish(new BackGrndMsg("ERROR", result.Message, null));
                }

                result = null;
                return;
            });
        }

        public Task<ResponseDetail<DeviceInfo>> CheckDeviceAsync(CheckDeviceInput input)
        {
            return Task<ResponseDetail<DeviceInfo>>.Run(async () =>
            {
                // Passes null for both user name and access token, overriding the adapter's
                // empty-string defaults; the response is returned unchanged for the caller to
                // inspect.
                var _result = await DatabaseApiAdapter.CheckDeviceAsync(input, null, null);

                return _result;
            });
        }

    }
}
