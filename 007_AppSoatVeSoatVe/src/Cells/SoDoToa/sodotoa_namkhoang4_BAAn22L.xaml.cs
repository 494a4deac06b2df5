using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An22L : ViewCell
    {
        /// <summary>
        /// Bindable so the page can bind its context into each cell; the change callback runs
        /// whenever that binding sets a new value.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);
    }
}
