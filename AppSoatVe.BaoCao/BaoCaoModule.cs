/*
 * Registers the report screens with Prism's container so they can be opened by navigation. Prism
 * calls RegisterTypes when the module loads and then OnInitialized, so all pages are registered
 * before navigation happens. Each call pairs a page with the view model that Prism attaches to it
 * when it is opened.
 */
using AppSoatVe.BaoCao.ViewModels;
using AppSoatVe.BaoCao.Views;
using Prism.Ioc;
using Prism.Modularity;
using Xamarin.Forms;

namespace AppSoatVe.BaoCao
{
    public class BaoCaoModule : IModule
    {
        /// <summary>
        /// Does nothing: this module needs no work after its pages are registered.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
 
        }

        /// <summary>
        /// The report menu is reached from the app's menu under its class name; the reports under
        /// the keys the menu and the report pages navigate by.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The page is registered with no key, unlike the ten pages below.
            containerRegistry.RegisterForNavigation<BaoCaoPage, BaoCaoPageViewModel>();
            // Keys are plain strings checked only at navigation time, so a key changed here must
            // also change wherever it is navigated to.
            containerRegistry.RegisterForNavigation<BaoCaoDoanTauTongHopPage, BaoCaoDoanTauTongHopPageViewModel>("baocaodoantautonghop");
            containerRegistry.RegisterForNavigation<BaoCaoDoanTauTheoGaPage, BaoCaoDoanTauTheoGaPageViewModel>("baocaodoantautheoga");
            containerRegistry.RegisterForNavigation<BaoCaoHanhKhachLenXuongTauPage, BaoCaoHanhKhachLenXuongTauPageViewModel>("baocaohanhkhachlenxuongtau");
            containerRegistry.RegisterForNavigation<BaoCaoSuatAnTrenTauPage, BaoCaoSuatAnTrenTauPageViewModel>("baocaosuatantrentau");
            containerRegistry.RegisterForNavigation<BaoCaoDoanhThuDoanTauTheoGaPage, BaoCaoDoanhThuDoanTauTheoGaPageViewModel>("baocaodoanhthudoantautheoga");
            containerRegistry.RegisterForNavigation<BaoCaoDoiTuongHanhKhachTrenTauPage, BaoCaoDoiTuongHanhKhachTrenTauPageViewModel>("baocaodoituonghanhkhachtrentau");
            containerRegistry.RegisterForNavigation<BaoCaoNhomChoHanhKhachTrenTauPage, BaoCaoNhomChoHanhKhachTrenTauPageViewModel>("baocaonhomchohanhkhachtrentau");
            containerRegistry.RegisterForNavigation<BaoCaoLoaiChoHanhKhachTrenTauPage, BaoCaoLoaiChoHanhKhachTrenTauPageViewModel>("baocaoloaichohanhkhachtrentau");
            // The two ticket-list pages are registered the same way as the reports.
            containerRegistry.RegisterForNavigation<DanhSachVeTheoGaPage, DanhSachVeTheoGaPageViewModel>("danhsachvetheoga");
            containerRegistry.RegisterForNavigation<DanhSachVeTheoToaPage, DanhSachVeTheoToaPageViewModel>("danhsachvetheotoa");
        }
    }
}
