/*
 * Contract for the local store of settings, push token and developer endpoints that DataService
 * implements.
 */
using Infra.Common.Helpers;

namespace AppSoatVe.Initialization.Services
{
    public interface IDataService
    {
        SettingInfo GetSettings();

        void SaveSettings();

        void CleanSettings();

        void ClearAll();

        string GetFirebaseToken();
        void SaveFirebaseToken(string token);
        void SaveDevConfig();
    }
}
