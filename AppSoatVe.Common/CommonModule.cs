using AppSoatVe.Common.Services;
using AppSoatVe.Common.ViewModels;
using AppSoatVe.Common.Views;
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

        /// <summary>
        /// The services hold the shared cache and subscribe to events, so each is one instance for
        /// the app. Pages are named as their callers navigate to them.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ICommonDataService, CommonDataService>();
            containerRegistry.RegisterSingleton<ICommonService, CommonService>();
            containerRegistry.RegisterForNavigation<TimVe, TimVeViewModel>("timve");
            containerRegistry.RegisterForNavigation<ChiTietVe, ChiTietVeViewModel>("chitietve");
            containerRegistry.RegisterForNavigation<DetailImage, DetailImageViewModel>("DetailImage");
            containerRegistry.RegisterForNavigation<VeBoSungPage, VeBoSungPageViewModel>();
        }
    }
}
