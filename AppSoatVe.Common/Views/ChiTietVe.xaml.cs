/*
 * Builds a page that hides its navigation bar and lists a history of checks in the bindable layout
 * lichSuSoatVe. Each row is built in code rather than XAML. A row is a wrapping label that joins
 * three bound values with commas, followed by a thin divider. Fonts and styles for the row are
 * looked up by key at the moment each row is created, not when the page loads.
 */
using Infra.Common.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.Common.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChiTietVe : ContentPage
	{
		public ChiTietVe ()
		{
			InitializeComponent ();

            // Runs after InitializeComponent, once the page's XAML has been loaded.
            NavigationPage.SetHasNavigationBar(this, false);
            // Each check in the history is one row built by CreateScanHistoryItem.
            BindableLayout.SetItemTemplate(lichSuSoatVe, new DataTemplate(CreateScanHistoryItem));
		}

        protected override void OnAppearing()
        {
            // The platform's registered ISoundService is resolved on every appearance, and its
            // call runs before the base handler.
            DependencyService.Get<ISoundService>().ChangeStatusBar();
            base.OnAppearing();
        }

        View CreateScanHistoryItem()
        {
            // Each span binds to a property of the row's item from lichSuSoatVe's source. The time
            // is shown as day/month/four-digit year, then 24-hour time with seconds.
            var thoiGianSpan = new Span();
            thoiGianSpan.SetBinding(Span.TextProperty, new Binding("ThoiGianSoat", stringFormat: "{0:dd/MM/yyyy HH:mm:ss}"));
            var userNameSpan = new Span();
            userNameSpan.SetBinding(Span.TextProperty, new Binding("UserName"));
            var viTriSpan = new Span();
            viTriSpan.SetBinding(Span.TextProperty, new Binding("ViTriText"));

            // The label comes first, so the 1-unit BoxView sits under it as the row's divider.
            return new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontFamily = (string)FindStaticResource("SanReg"),
                        Style = (Style)FindStaticResource("MedReg"),
                        Margin = new Thickness(10, 5),
                        FormattedText = new FormattedString
                        {
                            Spans =
                            {
                                thoiGianSpan,
                                new Span { Text = ", " },
                                userNameSpan,
                                new Span { Text = ", " },
                                viTriSpan
                            }
                        }
                    },
                    new BoxView
                    {
                        HeightRequest = 1,
                        Color = Color.FromHex("#EFEBEBF0"),
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    }
                }
            };
        }

        /// <summary>
        /// Looks up the page's resources first, then the application's (whose fonts are OnPlatform
        /// values, given as this platform's value, as a StaticResource does). A missing key throws
        /// KeyNotFoundException while the row is built.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Only application-level values are unwrapped from OnPlatform; values found in the
            // page's own resources are returned as stored.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value is OnPlatform<string> platformValue ? (string)platformValue : value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
