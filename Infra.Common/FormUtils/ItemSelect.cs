using Xamarin.Forms;

namespace Infra.Common.FormUtils
{
    /// <summary>
    /// One tab of a choice between report modes: the selected tab gets the header blue as its
    /// border and underline. The page reads it again when its owner raises the property holding it.
    /// </summary>
    public class ItemSelect
    {
        public string TieuDe { get; set; }

        public bool IsSelected { get; set; }

        public Color BorderColor => IsSelected ? Color.FromHex("#0697DB") : Color.Transparent;
    }
}
