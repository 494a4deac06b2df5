using AppSoatVe.Initialization.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace AppSoatVe.Initialization
{
public class InitAppModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Resolving forces the service to be constructed at launch; the result is discarded.
            containerProvider.Resolve<IInitAppService>();
        }
    }
}
