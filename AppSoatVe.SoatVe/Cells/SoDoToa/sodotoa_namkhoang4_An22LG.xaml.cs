using AppSoatVe.SoatVe.ViewModels;

using Xamarin.Forms;

namespace AppSoatVe.SoatVe.Cells.SoDoToa {
    public partial class sodotoa_namkhoang4_An22LG : Xamarin.Forms.ViewCell {
        /// <summary>
        /// Bindable so the page can pass its view model into the cell; changes run
        /// OnParentContextPropertyChanged, default null.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty
            = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.OneWay, null, OnParentContextPropertyChanged);

        public sodotoa_namkhoang4_An22LG()
        {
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
        /// 22 berths: a 2-berth compartment at the head, then five of 4.
        /// </summary>
        private void InitializeComponent()
        {
            View = SoDoToaLayout.Khoang(this, 2, 4, 4, 4, 4, 4);
        }
    }
}
