using AppSoatVe.Common.Models;
using AppSoatVe.SoatVe.ViewModels;
using Infra.Common.Form.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoicungbr124 : ViewCell
    {
        /// <summary>
        /// Bindable link to the page's view model; defaults to null, binds one way, and calls
        /// OnParentContextPropertyChanged whenever the bound value changes.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(
            nameof(ParentContext),
            typeof(object),
            typeof(object),
            null,
            BindingMode.OneWay,
            null,
            new BindableProperty.BindingPropertyChangedDelegate(OnParentContextPropertyChanged),
            null,
            null);

    }
}
