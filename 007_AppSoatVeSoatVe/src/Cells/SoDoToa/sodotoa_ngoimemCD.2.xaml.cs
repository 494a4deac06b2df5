using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemCD : ViewCell
    {
        #region ParentContext
        /// <summary>
        /// Read-only from the cell's side: OneWay means changes here never flow back to the source.
        /// The change callback fires only when the value actually changes.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.OneWay, null, OnParentContextPropertyChanged);
        #endregion
    }
}
