using Prism.Ioc;
using Prism.Modularity;

namespace Infra.Common.Form
{
    /// <summary>
    /// Module of the shared infrastructure. Its services reach callers through DependencyService,
    /// so nothing is registered in the container.
    /// </summary>
    public class CommonModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
