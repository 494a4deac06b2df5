using Prism.Ioc;
using Prism.Modularity;

namespace AppSoatVe.Common
{
    public partial class CommonModule : IModule
    {
        /// <summary>
        /// Prism calls this after the module's types are registered; nothing runs here.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
