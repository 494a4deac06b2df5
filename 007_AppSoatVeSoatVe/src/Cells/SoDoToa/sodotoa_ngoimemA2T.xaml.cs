using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA2T : ViewCell
    {
        /// <summary>
        /// Registers ParentContext as a one-way bindable property; each change calls
        /// OnParentContextPropertyChanged with the old and new values, default null.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(propertyName: "ParentContext", returnType: typeof(object), declaringType: typeof(object), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);
    }
}
