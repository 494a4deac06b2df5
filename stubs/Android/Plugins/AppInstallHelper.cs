// Stand-in for Plugin.XF.AppInstallHelper (Android), written for this app from its callers: Init keeps the
// FileProvider authority the plugin's installs would use (the app installs nothing through the plugin).
namespace Plugin.XF.AppInstallHelper
{
    public interface IHelper
    {
        void Init(string fileProviderAuthorities);
    }

    public static class CrossInstallHelper
    {
        public static IHelper Current { get; } = new InstallHelper();

        private sealed class InstallHelper : IHelper
        {
            private string _authority;

            public void Init(string fileProviderAuthorities) => _authority = fileProviderAuthorities;
        }
    }
}
