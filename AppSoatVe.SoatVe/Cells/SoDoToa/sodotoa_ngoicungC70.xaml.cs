/*
 * A list cell whose View is built by SoDoToaLayout.Ghe(this, 14, 2, 3) and which exposes a
 * bindable ParentContext, typed as SoDoToaPageViewModel, that the seats built there can bind to.
 */
using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoicungC70: ViewCell
  
    {
		/// <summary>
		/// Stored as object with a null default, so the value only gets its type when the getter
		/// casts it; the change callback is registered but does nothing.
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

        public sodotoa_ngoicungC70()
        {
            // Must run in the constructor, because without it the cell has no View to show.
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
            // Throws InvalidCastException if anything other than a SoDoToaPageViewModel is bound;
            // a null value passes through.
            get { return (SoDoToaPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        /// <summary>
        /// The seats bind to ParentContext themselves; nothing else follows it.
        /// </summary>
        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// 70 hard seats: 14 rows of 2 + 3.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Ghe(this, 14, 2, 3);
        }
	}
}
