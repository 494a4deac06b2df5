/*
 * Persists settings, the push token and developer endpoints in a MonkeyCache file barrel under
 * fixed string keys, and each write expires 48 hours later. The constructor sets
 * Barrel.ApplicationId from the app name, which selects the barrel's storage location, so it has
 * to run before any Barrel.Current use. All reads and writes go through TryGetCache and
 * TrySetCache, which swallow every exception. A failed read returns default and drops the bad
 * entry, while a failed write is simply lost.
 */
using MonkeyCache.FileStore;
using Infra.Common.Helpers;
using Infra.Common.Config;
using System;
using Newtonsoft.Json;

namespace AppSoatVe.Initialization.Services
{
    public class DataService : IDataService
    {
        private const string _keysettings = "Settings";
        public DataService()
        {
            Barrel.ApplicationId = Settings.Current.AppName + ".Setting";
        }

        public SettingInfo GetSettings()
        {
            // Returns null when the entry is missing or cannot be read.
            return TryGetCache<SettingInfo>(_keysettings);
        }

        public void SaveSettings()
        {
            TrySetCache(_keysettings, Settings.Current, TimeSpan.FromHours(48));
        }

        public void ClearAll()
        {
            // EmptyAll removes every key in this barrel, including the push token and the dev
            // config, not only the settings.
            Barrel.Current.EmptyAll();
        }

        public void CleanSettings()
        {
            // Only the two tokens are cleared; the rest of Settings.Current, including
            // UserProfile, is written back as it is.
            Settings.Current.AccessToken = null;
            Settings.Current.RefreshToken = null;
            SaveSettings();
        }

        private T TryGetCache<T>(string name)
        {
            T data;
            try
            {
                data = Barrel.Current.Get<T>(name);
            }
            catch (Exception)
            {
                // A read that throws, for example on stored data that no longer deserialises to T,
                // yields default(T). The entry is then removed so later reads start clean, and any
                // error from that removal is ignored as well.
                data = default;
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
                Barrel.Current.Add(key, data, time);
            }
            catch (Exception)
            {
            }
        }

        public void SaveFirebaseToken(string token)
        {
            TrySetCache("firebase", token, TimeSpan.FromHours(48));
        }

        public string GetFirebaseToken()
        {
            return TryGetCache<string>("firebase");
        }

        public void SaveDevConfig()
        {
            // product_env is stored as its ToString text, while the other entries are stored as
            // they are.
            TrySetCache("product_env", Configuration.product_env.ToString(), TimeSpan.FromHours(48));
            TrySetCache("dev_webapi", Configuration.Dev_Web_api, TimeSpan.FromHours(48));
            TrySetCache("dev_mobapi", Configuration.Dev_Mobile_api, TimeSpan.FromHours(48));
            TrySetCache("dev_dmapi", Configuration.Dev_DanhMuc_api, TimeSpan.FromHours(48));
            TrySetCache("dev_file", Configuration.Dev_File_url, TimeSpan.FromHours(48));
            TrySetCache("dev_sock", Configuration.Dev_Socket_url, TimeSpan.FromHours(48));
            TrySetCache("dev_auth", Configuration.Dev_KeyCloak_Root, TimeSpan.FromHours(48));
        }
    }
}
