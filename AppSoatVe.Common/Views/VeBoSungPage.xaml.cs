/*
 * Code-behind for a compiled XAML page derived from ChildContentPage; it adds no logic.
 */
using Infra.Common.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VeBoSungPage : ChildContentPage
    {
        public VeBoSungPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
