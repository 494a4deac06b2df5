using AppSoatVe.Common.Models;
using AppSoatVe.SoatVe.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AppSoatVe.SoatVe.Controls.SoDoToa
{
    /// <summary>
    /// One seat or berth of the seat map. Its binding context is the seat's DMTicket (GiaVe -1 for
    /// an unsold seat): number, passenger-type and boarding icons, and the background the page
    /// chose (BackgroundImg: a colour "#RRGGBB" for seats, an image name for berths). A tap opens
    /// the seat through the page's ChonChoCommand.
    /// </summary>
    public class sodotoa_bed_item : ContentView
    {
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(nameof(ParentContext), typeof(SoDoToaPageViewModel), typeof(sodotoa_bed_item), null, BindingMode.OneWay);

        public SoDoToaPageViewModel ParentContext
        {
            get { return (SoDoToaPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        public sodotoa_bed_item()
        {
            var grid = new Grid { Padding = new Thickness(2), RowSpacing = 0, ColumnSpacing = 0 };
            grid.SetBinding(BackgroundColorProperty, new Binding(nameof(DMTicket.BackgroundImg), converter: BackgroundConverter.Color));
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var background = new Image { Aspect = Aspect.Fill };
            background.SetBinding(Image.SourceProperty, new Binding(nameof(DMTicket.BackgroundImg), converter: BackgroundConverter.Image));
            Grid.SetRowSpan(background, 2);
            Grid.SetColumnSpan(background, 2);
            grid.Children.Add(background);

            var number = new Label { FontSize = 12, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, Margin = new Thickness(3, 0) };
            number.SetBinding(Label.TextProperty, nameof(DMTicket.ChoSo));
            grid.Children.Add(number, 0, 0);

            var lenXuong = new Image { HeightRequest = 16, WidthRequest = 16, HorizontalOptions = LayoutOptions.End };
            lenXuong.SetBinding(Image.SourceProperty, nameof(DMTicket.IconLenXuong));
            grid.Children.Add(lenXuong, 1, 0);

            var doiTuong = new Image { HeightRequest = 24, WidthRequest = 24, HorizontalOptions = LayoutOptions.Center };
            doiTuong.SetBinding(Image.SourceProperty, nameof(DMTicket.IconDoiTuongToaXe));
            grid.Children.Add(doiTuong, 0, 2, 1, 2);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // A position past the coach's seat list has no ticket and nothing to open.
                if (BindingContext is DMTicket ticket)
                    ((System.Windows.Input.ICommand)ParentContext?.ChonChoCommand)?.Execute(ticket);
            };
            grid.GestureRecognizers.Add(tap);
            Content = grid;
        }

        /// <summary>
        /// BackgroundImg as a colour (a "#" value) or as an image (any other name).
        /// </summary>
        private sealed class BackgroundConverter : IValueConverter
        {
            public static readonly BackgroundConverter Color = new BackgroundConverter(true);
            public static readonly BackgroundConverter Image = new BackgroundConverter(false);
            private readonly bool _color;

            private BackgroundConverter(bool color) => _color = color;

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var text = value as string;
                bool isColor = text != null && text.StartsWith("#", StringComparison.Ordinal);
                if (_color)
                    return isColor ? Xamarin.Forms.Color.FromHex(text) : Xamarin.Forms.Color.Transparent;
                return string.IsNullOrEmpty(text) || isColor ? null : ImageSource.FromFile(text);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
