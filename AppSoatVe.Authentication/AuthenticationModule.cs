/*
 * Registers the authentication data and authentication services as container singletons plus three
 * navigable views, then resolves the authentication service once the module initializes.
 */
using Prism.Ioc;
using Prism.Modularity;
using AppSoatVe.Authentication.Services;
using AppSoatVe.Authentication.Views;

namespace AppSoatVe.Authentication
{
    public partial class AuthenticationModule : IModule
    {
        /// <summary>
        /// Prism calls this after RegisterTypes, so the singleton registered below can be resolved
        /// here.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
          
            // Resolving constructs the singleton now rather than on first use; the container keeps
            // the instance, so the return value is discarded.
            containerProvider.Resolve<IAuthenticationService>();
        }

        /// <summary>
        /// The service subscribes weakly to DoLogout, so it is one instance held by the container.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            containerRegistry.RegisterSingleton<IAuthenticationService, AuthenticationService>();
            // Without a name argument, each view is registered for navigation under its type name.
            containerRegistry.RegisterForNavigation<Login>();
            containerRegistry.RegisterForNavigation<FirstTimeVerify>();
            containerRegistry.RegisterForNavigation<ChangePassword>();
        }
    }
}
