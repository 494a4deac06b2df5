using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_namkhoang4_An20 : ViewCell
    {
        /// <summary>
        /// Bindable so the page can bind its seating-chart view model into each reused cell; it
        /// stays null until a binding supplies one.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(nameof(ParentContext), typeof(SoDoToaPageViewModel), typeof(sodotoa_namkhoang4_An20), null, BindingMode.TwoWay, null, propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_namkhoang4_An20()
        {
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
            get { return (SoDoToaPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a changed, non-null view model is handled here; null passes through untouched.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_namkhoang4_An20).ParentContext = ((SoDoToaPageViewModel)newValue);
            }
        }
    }
}
