/*
 * A compiled-XAML list cell that adds a bindable ParentContext property holding a
 * SoDoToaPageViewModel, separate from the cell's own binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.Controls;


namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_namkhoang6_BD : ViewCell
    {
        public sodotoa_namkhoang6_BD()
        {
            // Builds the XAML-declared layout; nothing from the markup exists before this call.
            InitializeComponent();
        }

        /// <summary>
        /// Registered as object with a null default and one-way binding, so any type can be bound,
        /// but both the getter and the change callback cast to SoDoToaPageViewModel.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(nameof(ParentContext),
                typeof(object),
                typeof(object),
                null,
                BindingMode.OneWay,
                propertyChanged: OnParentContextPropertyChanged);

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue)
            {
                // A null value is skipped here. A non-null value of another type makes the cast
                // below throw InvalidCastException.
                if (newValue != null && bindable is sodotoa_namkhoang6_BD sodotoa_NamKhoang6_BD)
                {
                    sodotoa_NamKhoang6_BD.ParentContext = (SoDoToaPageViewModel)newValue;
                }
            }
        }

        public SoDoToaPageViewModel ParentContext
        {
            get => (SoDoToaPageViewModel)GetValue(ParentContextProperty);
            set => SetValue(ParentContextProperty, value);
        }
    }
}
