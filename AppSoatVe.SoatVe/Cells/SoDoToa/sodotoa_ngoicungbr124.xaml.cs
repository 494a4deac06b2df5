/*
 * A Xamarin.Forms list cell whose whole view comes from SoDoToaLayout.Ghe, which gets the cell
 * itself plus the counts 31, 2 and 2. The cell also carries a bindable ParentContext for the page
 * view model.
 */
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
        /// Defaults to null and binds one way; changes reach OnParentContextPropertyChanged, which
        /// does nothing.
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

        public sodotoa_ngoicungbr124()
        {
            // Calls the private method below, which replaces View.
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
            // The cast throws InvalidCastException if the bound value is not a
            // SoDoToaPageViewModel; a null value passes through as null.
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
        /// 124 hard seats: 31 rows of 2 + 2.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Ghe(this, 31, 2, 2);
        }
    }
}
