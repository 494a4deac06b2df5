/*
 * Persists the current SettingInfo and developer URL overrides in a MonkeyCache file-store barrel,
 * each entry expiring after 48 hours. Reads and writes go through two helpers that swallow
 * failures, so a broken entry reads as default and a failed write is silent. GetDevConfig copies
 * any cached overrides into the static Configuration, and CleanSettings drops the tokens before
 * saving so the next startup cannot restore the session.
 */
using Infra.Common.Config;
using Infra.Common.Helpers;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using System;

namespace AppSoatVe.Authentication.Services
{
    public class DataService : IDataService
    {
        private const string _keysettings = "Settings";
        public DataService()
        {
            // The barrel's ApplicationId selects where the cache lives and is set before any
            // Barrel.Current use in this class, so a different AppName reads a different store.
            Barrel.ApplicationId = Infra.Common.Helpers.Settings.Current.AppName + ".Setting";
        }
        #region BASE CACHE METHOD
        private T TryGetCache<T>(string name)
        {
            T data;
            try
            {
                data = Barrel.Current.Get<T>(name);
            }
            catch (Exception)
            {
                // An entry that fails to read is removed so later reads do not fail on it again; a
                // failure of that removal is ignored.
                data = default(T);
                try
                {
                    Barrel.Current.Empty(name);
                }
                catch (Exception)
                {
                }
            }
            return data;
        }

        private void TrySetCache<T>(string key, T data, TimeSpan time)
        {
            try
            {
                Barrel.Current.Add<T>(key, data, time);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region SETTING
        public SettingInfo GetSettings()
        {
            return TryGetCache<SettingInfo>(_keysettings);
        }

        public void SaveSettings()
        {
            TrySetCache<SettingInfo>(_keysettings, Settings.Current, new TimeSpan(48, 0, 0));
        }

        public void CleanSettings()
        {
            Settings.Current.AccessToken = null;
            Settings.Current.RefreshToken = null;
            SaveSettings();
        }
        #endregion

        #region DEV CONFIG
        public void GetDevConfig()
        {
            string devurl = TryGetCache<string>("dev_webapi");
            if (devurl != null)
            {
                Configuration.Dev_Web_api = devurl;
            }

            devurl = TryGetCache<string>("dev_mobapi");
            if (devurl != null)
            {
                Configuration.Dev_Mobile_api = devurl;
            }
            devurl = TryGetCache<string>("dev_dmapi");
            if (devurl != null)
            {
                Configuration.Dev_DanhMuc_api = devurl;
            }
            devurl = TryGetCache<string>("dev_file");
            if (devurl != null)
            {
                Configuration.Dev_File_url = devurl;
            }

            devurl = TryGetCache<string>("dev_sock");
            if (devurl != null)
            {
                Configuration.Dev_Socket_url = devurl;
            }

            devurl = TryGetCache<string>("dev_auth");
            if (devurl != null)
            {
                Configuration.Dev_KeyCloak_Root = devurl;
            }

            devurl = TryGetCache<string>("product_env");
            if (devurl != null)
            {
                // Only the exact string "False" switches production off; any other stored value,
                // "false" included, sets it true.
                if (devurl == "False")
                    Configuration.product_env = false;
                else
                    Configuration.product_env = true;
            }
        }

        /// <summary>
        /// The key must match one read by GetDevConfig, such as "dev_webapi", to take effect on the
        /// next doLogin.
        /// </summary>
        public void SaveDevConfig(string key, string val)
        {
            TrySetCache<string>(key, val, new TimeSpan(48, 0, 0));
        }
        #endregion
    }
}
