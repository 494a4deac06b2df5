using Prism.Ioc;
using Prism.Modularity;
using Xamarin.Forms;

namespace AppSoatVe.BaoCao
{
    /// <summary>
    /// Prism module for the reporting section, loaded through the app's module catalog.
    /// </summary>
    public class BaoCaoModule : IModule
    {
        /// <summary>
        /// Prism calls this after registration; empty, so initialization changes nothing.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
 
        }
    }
}
