using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_ngoimem56 : ViewCell
    {
        /// <summary>
        /// A plain auto-property that never calls GetValue or SetValue, so a binding to
        /// ParentContextProperty does not store its value here.
        /// </summary>
        public SoDoToaPageViewModel ParentContext { get; set; }

        /// <summary>
        /// Bindings to this property are two-way unless they set their own mode.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext),
                                                  typeof(object),
                                                  typeof(object),
                                                  default(object), BindingMode.TwoWay, null, OnParentContextPropertyChanged);        
    }
}
