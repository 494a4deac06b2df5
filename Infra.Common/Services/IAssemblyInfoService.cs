/*
 * Contract for platform app and device queries: version, build, name, device and OS identity,
 * background state, store and settings navigation, async storage and camera permission requests,
 * and building output or unique file paths.
 */
using System.Resources;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Infra.Common.Services
{
    public interface IAssemblyInfoService
    {
        string GetAssemblyVersion();
        string GetAppName();
        bool isApplicationInTheBackground();
        string GetAssemblyBuild();
        void OpenAppStore(string url);
        bool IsLatestVersion();
        string GetDeviceID();
        void OpenAppSettings();
        string GetOsVersion();
        Task<bool> CheckAndRequestStoragePermission();
        Task<bool> CheckAndRequestCameraPermission();

        string GetOutputPath(string path, string ext, long index = 0);
        string GetUniquePath(string path, string name);

    }

}
