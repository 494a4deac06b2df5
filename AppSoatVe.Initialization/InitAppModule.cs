/*
 * Prism module that registers the data, initialization and staff-profile services as container
 * singletons and makes AccountDetail a navigation target, then resolves the initialization service
 * once the module loads.
 */
using AppSoatVe.Initialization.Services;
using AppSoatVe.Initialization.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace AppSoatVe.Initialization
{
public class InitAppModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Resolving here, after RegisterTypes has run, builds the singleton right away; the
            // return value can be discarded because the container holds the instance.
            containerProvider.Resolve<IInitAppService>();
        }

        /// <summary>
        /// InitAppService subscribes weakly to events, so it is one instance held by the container.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            containerRegistry.RegisterSingleton<IInitAppService, InitAppService>();
            containerRegistry.RegisterSingleton<IStaffProfileService, StaffProfileService>();
            containerRegistry.RegisterForNavigation<AccountDetail>();
        }
    }
}
