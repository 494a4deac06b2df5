using AppSoatVe.SoatVe.ViewModels;

using Xamarin.Forms;

namespace AppSoatVe.SoatVe.Cells.SoDoToa {
    public partial class sodotoa_namkhoang4_An22LG : Xamarin.Forms.ViewCell {
        /// <summary>
        /// Bindable so the page can pass its view model into the cell; changes run
        /// OnParentContextPropertyChanged, default null.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty
            = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.OneWay, null, OnParentContextPropertyChanged);
    }
}
