/*
 * A list cell whose view is built by SoDoToaLayout.Ghe with 14, 2 and 1 rather than from XAML, and
 * which carries the page's SoDoToaPageViewModel in a bindable ParentContext property.
 */
using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class sodotoa_ngoimemCD : ViewCell
	{
		/// <summary>
		/// The binding is one-way, so values flow only from the binding source into the cell.
		/// </summary>
		public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(
			nameof(ParentContext),
			typeof(SoDoToaPageViewModel),
			typeof(sodotoa_ngoimemCD),
			propertyChanged: OnParentContextPropertyChanged,
			defaultBindingMode: BindingMode.OneWay);
		public sodotoa_ngoimemCD()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Reads and writes go through the bindable property store, so bindings see each change.
		/// </summary>
		public SoDoToaPageViewModel ParentContext
		{
			get
			{
				return (SoDoToaPageViewModel)GetValue(ParentContextProperty);
			}
			set
			{
				SetValue(ParentContextProperty, value);
			}
		}
		private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// Null values and unchanged values are ignored.
			if (newValue != oldValue && newValue != null)
			{
				(bindable as sodotoa_ngoimemCD).ParentContext = (SoDoToaPageViewModel)newValue;
			}
		}

        /// <summary>
        /// 42 soft seats: 14 rows of 2 + 1.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Ghe(this, 14, 2, 1);
        }
	}
}
