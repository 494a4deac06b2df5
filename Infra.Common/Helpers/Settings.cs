using Prism.Navigation;
using System.Threading.Tasks;

namespace Infra.Common.Helpers
{
    /// <summary>
    /// Process-wide session state: the signed-in user's settings, the navigation service of the
    /// page shown last, and the tasks that tell start-up and logout have finished.
    /// </summary>
    public static class Settings
    {
        public static SettingInfo Current { get; set; } = new SettingInfo();
        public static INavigationService NavigationService { get; set; }
        public static TaskCompletionSource<bool> FinishInitAppTask { get; set; } = new TaskCompletionSource<bool>();
        public static TaskCompletionSource<bool> FinishClearResourceForLogoutTask { get; set; } = new TaskCompletionSource<bool>();
    }
}
