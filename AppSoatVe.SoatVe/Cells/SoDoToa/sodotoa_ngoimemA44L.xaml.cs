/*
 * A list cell whose views come from its compiled XAML, with a bindable ParentContext that holds a
 * SoDoToaPageViewModel next to the cell's own binding context; changes to it go to a handler that
 * does nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.Controls;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_ngoimemA44L : ViewCell
    {

        /// <summary>
        /// The property is stored as object with a null default, so the getter returns null until
        /// something is set.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(propertyName: "ParentContext", returnType: typeof(object), declaringType: typeof(object), defaultValue: null, propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_ngoimemA44L()
        {
            // Builds the views declared in the XAML, so it must run before the cell's content is
            // used.
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
            // The stored object is cast here, so a value set through SetValue that is not a
            // SoDoToaPageViewModel makes this getter throw InvalidCastException.
            get { return (SoDoToaPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        /// <summary>
        /// The seats bind to ParentContext themselves; nothing else follows it.
        /// </summary>
        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
    }
}
