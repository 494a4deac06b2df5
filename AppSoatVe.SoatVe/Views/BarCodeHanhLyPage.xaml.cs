/*
 * Xamarin.Forms page whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BarCodeHanhLyPage : Infra.Common.Views.ChildContentPage
	{

		public BarCodeHanhLyPage()
		{
			// XAML-declared controls stay null until this call loads them.
			InitializeComponent();
		}

	}
}
