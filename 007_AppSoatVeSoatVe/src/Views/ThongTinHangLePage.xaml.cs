using AppSoatVe.Common.Dto;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHangLePage : Infra.Common.Views.ChildContentPage
    {
        public ThongTinHangLePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing the selection and switching to no selection mode keeps a tapped order from
        /// staying highlighted; once the mode is None, later taps raise no selection event.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
            // The check is on the page's binding context, not the cell's, so the refuse command
            // binding below always has a page context to resolve against.
            if (BindingContext == null) return;

            var view = (ViewCell)sender;

            DonHangTheoTauItem donHang = view.BindingContext as DonHangTheoTauItem;
            // Cells are recycled while scrolling, so earlier actions are cleared before deciding;
            // an order that cannot be refused ends with no swipe action.
            view.ContextActions.Clear();
            if (donHang != null 
                && donHang.IsShowTuChoi)
            {
                var cell = (ViewCell)sender;
                cell.ContextActions.Clear();
                var deny = new MenuItem
                {
                    Text = "Từ chối",
                    IsDestructive = true,
                    IconImageSource = "ic_deny"
                };
                // The parameter binds to the cell's own order, so the page command receives the
                // swiped order.
                deny.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                // The source is the page, since the cell's context is the order, which has no
                // refuse command.
                deny.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.TuChoiDonHangCommand", source: this));
                cell.ContextActions.Add(deny);

            }

        }
    }
}
