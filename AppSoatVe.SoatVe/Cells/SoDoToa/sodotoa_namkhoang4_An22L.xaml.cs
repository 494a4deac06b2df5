/*
 * A ViewCell that draws one coach layout as berth compartments through SoDoToaLayout.Khoang and
 * exposes the page view model as the bindable ParentContext.
 */
using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An22L : ViewCell
    {
        /// <summary>
        /// Registered as OneWay with a null default, so ParentContext stays null until a binding
        /// supplies a value.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_namkhoang4_An22L()
        {
            // Builds the cell's whole View during construction, before any ParentContext value has
            // been set.
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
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
        /// 22 berths: five 4-berth compartments, then one of 2.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Khoang(this, 4, 4, 4, 4, 4, 2);
        }
    }
}
