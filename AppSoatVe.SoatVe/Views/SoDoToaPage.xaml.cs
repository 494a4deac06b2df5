/*
 * Code-behind for a page whose list views drop any selection as soon as it is made, and whose view
 * model can bring up the page's picker by sending a message.
 */
using Infra.Common.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoDoToaPage : ChildContentPage
    {
        public SoDoToaPage()
        {
            InitializeComponent();
            // Only messages sent by that view model type with this exact key reach the handler,
            // and the string payload is ignored.
            Xamarin.Forms.MessagingCenter.Subscribe<AppSoatVe.SoatVe.ViewModels.SoDoToaPageViewModel, string>(this, "HienThiPickerSoDoToa", (sender, a) =>
            {
                pickerSoDoToa.Focus();
            });
        }

        /// <summary>
        /// Clearing the item and setting the mode to None stops the list from highlighting a row or
        /// making any later selection.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
