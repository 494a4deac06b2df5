/*
 * Local persistence contract for the session settings and developer URL overrides, implemented by
 * DataService.
 */
using Infra.Common.Helpers;

namespace AppSoatVe.Authentication.Services
{
    public interface IDataService
    {
        SettingInfo GetSettings();
        void SaveSettings();
        void CleanSettings();

        void GetDevConfig();
        void SaveDevConfig(string key, string val);
    }
}
