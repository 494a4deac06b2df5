using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_ngoimemA2T80L : ViewCell
    {
        /// <summary>
        /// Bindable so the cell's XAML can receive the list page's context; every change to the
        /// value is routed through OnParentContextPropertyChanged.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(propertyName: "ParentContext",
           returnType: typeof(object),
           declaringType: typeof(object),
           defaultValue: default(object),
           propertyChanged: OnParentContextPropertyChanged
          );

        /// <summary>
        /// Typed link to the carriage page's view model, through which the seats reach its data and
        /// actions.
        /// </summary>
        public SoDoToaPageViewModel ParentContext { get; set; }

        public sodotoa_ngoimemA2T80L()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ParentContext is a plain property: the new value is copied into it and announced, so
        /// the seats bound to it follow.
        /// </summary>
        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (sodotoa_ngoimemA2T80L)bindable;
            cell.ParentContext = newValue as SoDoToaPageViewModel;
            cell.OnPropertyChanged(nameof(ParentContext));
        }

        /// <summary>
        /// 80 soft seats: 20 rows of 2 + 2.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Ghe(this, 20, 2, 2);
        }
    }
}
