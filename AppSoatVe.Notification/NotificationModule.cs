/*
 * Prism module that registers a single shared notification service, then creates it once the
 * module initializes.
 */
using AppSoatVe.Notification.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace AppSoatVe.Notification
{
    public class NotificationModule : IModule
    {
        public NotificationModule()
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The result is discarded; resolving here only forces the singleton to be built at
            // startup.
            containerProvider.Resolve<INotificationService>();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<INotificationService, NotificationService>();
        }
    }
}
