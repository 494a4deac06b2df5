using Prism.Ioc;
using Prism.Modularity;
using AppSoatVe.Authentication.Services;

namespace AppSoatVe.Authentication
{
    public partial class AuthenticationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
          
            // Result is discarded; resolving only forces the service's construction now.
            containerProvider.Resolve<IAuthenticationService>();
        }
    }
}
