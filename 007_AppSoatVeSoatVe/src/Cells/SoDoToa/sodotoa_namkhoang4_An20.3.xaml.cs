using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An20 : ViewCell
    {
        /// <summary>
        /// Bound one-way from the parent page, defaulting to null; each new value runs
        /// OnParentContextPropertyChanged, so the cell can react when that reference changes.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(
                  propertyName: "ParentContext",
                  returnType: typeof(object),
                  declaringType: typeof(object),
                  defaultValue: null,
                  defaultBindingMode: BindingMode.OneWay,
                  propertyChanged: OnParentContextPropertyChanged);
    }
}
