using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoicungC70: ViewCell
  
    {
		/// <summary>
		/// Bindable property for the carriage-map screen's context; binding is one-way into the
		/// cell, and every change is handled by OnParentContextPropertyChanged.
		/// </summary>
		public static readonly BindableProperty ParentContextProperty =
			BindableProperty.Create(
									propertyName: "ParentContext",
									returnType: typeof(object),
									declaringType: typeof(object),
									defaultValue: default(object),
									defaultBindingMode: BindingMode.OneWay,
									validateValue: null,
									propertyChanged: OnParentContextPropertyChanged,
									propertyChanging: null,
									coerceValue: null,
									defaultValueCreator: null);
	}
}
