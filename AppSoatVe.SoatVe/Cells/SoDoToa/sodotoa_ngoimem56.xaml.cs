using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_ngoimem56 : ViewCell
    {
        /// <summary>
        /// A plain auto-property; OnParentContextPropertyChanged copies the bound value into it.
        /// </summary>
        public SoDoToaPageViewModel ParentContext { get; set; }

        /// <summary>
        /// Bindings to this property are two-way unless they set their own mode.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext),
                                                  typeof(object),
                                                  typeof(object),
                                                  default(object), BindingMode.TwoWay, null, OnParentContextPropertyChanged);        

        public sodotoa_ngoimem56()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ParentContext is a plain property: the new value is copied into it and announced, so
        /// the seats bound to it follow.
        /// </summary>
        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (sodotoa_ngoimem56)bindable;
            cell.ParentContext = newValue as SoDoToaPageViewModel;
            cell.OnPropertyChanged(nameof(ParentContext));
        }

        /// <summary>
        /// 56 soft seats: 14 rows of 2 + 2.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Ghe(this, 14, 2, 2);
        }
    }
}
