using AppSoatVe.Common.Dto;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoatHanhLyPage : Infra.Common.Views.ChildContentPage
    {
        public SoatHanhLyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing the selection on tap keeps no row highlighted.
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

        private void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            base.OnBindingContextChanged();
            if (BindingContext == null)
            {
                return;
            }

            ViewCell viewCell = (ViewCell)sender;
            KienHangTheoTauItem kienHangItem = viewCell.BindingContext as KienHangTheoTauItem;
            // Cells can be reused for other parcels, so old actions are cleared first and a row
            // whose parcel is not rejectable ends up with no action.
            viewCell.ContextActions.Clear();

            if (kienHangItem != null && kienHangItem.IsShowTuChoi)
            {
                ViewCell cell = (ViewCell)sender;
                cell.ContextActions.Clear();
                var deleteAction = new MenuItem()
                {
                    Text = "Từ chối",
                    IsDestructive = true,
                    IconImageSource = "ic_deny"
                };
                // The parameter binds to the cell's own parcel item, so the command receives that
                // parcel.
                deleteAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                // The command is looked up on the page's binding context rather than the cell's,
                // because the parcel item does not hold TuChoiKienHangCommand.
                deleteAction.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.TuChoiKienHangCommand", source: this));
                cell.ContextActions.Add(deleteAction);
            }
        }
    }
}
