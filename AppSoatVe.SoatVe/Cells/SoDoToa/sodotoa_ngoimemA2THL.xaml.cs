/*
 * A ViewCell whose view is built in code rather than from XAML, carrying a bindable ParentContext
 * that holds the page view model.
 */
using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA2THL : ViewCell
    {
        /// <summary>
        /// Defaults to null, binds one way, and its change callback does nothing.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create("ParentContext", typeof(object), typeof(object), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_ngoimemA2THL()
        {
            // Calls the private method below, which sets View from SoDoToaLayout.Ghe with this
            // cell and 15, 2, 2.
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
            // A stored null reads back as null; any value of another type throws on the cast.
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
        /// 60 soft seats: 15 rows of 2 + 2.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Ghe(this, 15, 2, 2);
        }
    }
}
