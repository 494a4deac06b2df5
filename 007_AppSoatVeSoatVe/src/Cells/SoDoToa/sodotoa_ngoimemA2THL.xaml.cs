using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA2THL : ViewCell
    {
        /// <summary>
        /// OneWay with a null default: the page pushes its view model in, and the changed callback
        /// runs on each new value.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create("ParentContext", typeof(object), typeof(object), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);
    }
}
