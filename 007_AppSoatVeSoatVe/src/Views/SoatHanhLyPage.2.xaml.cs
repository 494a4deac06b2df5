using AppSoatVe.Common;
using AppSoatVe.Media;
using AppSoatVe.Pay;
using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.ViewModels.ItemViewModels.Popup;
using AppSoatVe.SoatVe.ViewModels.Popup;
using AppSoatVe.SoatVe.Views.Popup;
using AppSoatVe.ViewModels.ItemViewModels;
using AppSoatVe.ViewModels.ItemViewModels.Items;
using Infra.Common.Form.Cells;
using Infra.Common.Models;
using Infra.Common.Views;
using Prism.AppModel;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoatHanhLyPage : ChildContentPage
    {
        public SoatHanhLyPage()
        {
            InitializeComponent();
            PageMaster =soathanhly;
           // The list area is sized from the device height minus 160, so the picker rows, header
           // and totals stay on screen; changing that layout means changing this offset.
           stackDS.HeightRequest = Common.DeviceInfo.HEIGHT - 160;
        }

        /// <summary>
        /// The train info is reloaded each time the page appears, not only on first creation.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
			((SoatHanhLyPageViewModel)BindingContext).LoadThongTinTauCommand.Execute(null);
		}

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Clearing the selection after every tap lets the same row be tapped again and keeps it
        /// from staying highlighted.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
         
        }
    }
}
