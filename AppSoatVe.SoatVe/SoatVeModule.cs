/*
 * Prism module that wires the ticket-checking screens into the app's container. Prism calls
 * RegisterTypes first to record the service and every page/view-model pair, then OnInitialized,
 * which adds no further work.
 */
using AppSoatVe.SoatVe.Services;
using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Events;

namespace AppSoatVe.SoatVe
{
    public partial class SoatVeModule : IModule
    {
        /// <summary>
        /// Runs after registration, so anything resolved here would already be available; it is
        /// left empty, so loading the module triggers no startup navigation or event wiring.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// The service is one instance for the app. Pages go under the names their callers
        /// navigate by, which are their class names (the menu uses them too).
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Every view model that asks for ISoatVeService receives this same object, so any
            // state it keeps is shared across all these pages.
            containerRegistry.RegisterSingleton<ISoatVeService, SoatVeService>();
            // Each call pairs a page with its view model, so navigating creates both and binds
            // them together. Renaming a page class changes the key that callers must use.
            containerRegistry.RegisterForNavigation<SoatVePage, SoatVePageViewModel>();
            containerRegistry.RegisterForNavigation<NapDuLieuPage, NapDuLieuPageViewModel>();
            containerRegistry.RegisterForNavigation<BarCodeScanPage, BarCodeScanPageViewModel>();
            containerRegistry.RegisterForNavigation<SoatHanhLyTimGaXuongPage, SoatHanhLyTimGaXuongPageViewModel>();
            containerRegistry.RegisterForNavigation<SoDoToaPage, SoDoToaPageViewModel>();
            containerRegistry.RegisterForNavigation<LichSuSoatVePage, LichSuSoatVePageViewModel>();
            containerRegistry.RegisterForNavigation<PhanCongLamViecPage, PhanCongLamViecPageViewModel>();
            containerRegistry.RegisterForNavigation<ThietLapPage, ThietLapPageViewModel>();
            containerRegistry.RegisterForNavigation<GioTauGiaVePage, GioTauGiaVePageViewModel>();
            containerRegistry.RegisterForNavigation<VeConTauGaPage, VeConTauGaPageViewModel>();
            containerRegistry.RegisterForNavigation<YeuCauSoatVePage, YeuCauSoatVePageViewModel>();
            containerRegistry.RegisterForNavigation<SoatHanhLyPage, SoatHanhLyPageViewModel>();
            containerRegistry.RegisterForNavigation<BarCodeHanhLyPage, BarCodeHanhLyPageViewModel>();
            // A page left off this list cannot be reached by name through Prism navigation.
            containerRegistry.RegisterForNavigation<ThongTinHangLePage, ThongTinHangLePageViewModel>();
        }
    }
}
