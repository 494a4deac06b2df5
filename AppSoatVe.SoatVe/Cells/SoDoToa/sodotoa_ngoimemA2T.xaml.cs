/*
 * A list cell that takes its view from SoDoToaLayout.Ghe and exposes a bindable ParentContext
 * holding the page's SoDoToaPageViewModel.
 */
using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA2T : ViewCell
    {
        /// <summary>
        /// Defaults to null and flows one way from the binding source; each change calls the empty
        /// handler below.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(propertyName: "ParentContext", returnType: typeof(object), declaringType: typeof(object), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_ngoimemA2T()
        {
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
            // A null value passes the cast; a bound object of any other type throws
            // InvalidCastException here.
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
        /// 64 soft seats: 16 rows of 2 + 2.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Ghe(this, 16, 2, 2);
        }
    }
}
