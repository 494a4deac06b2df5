using AppSoatVe.Common.Helpers;
using AppSoatVe.SoatVe.Controls.SoDoToa;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    /// <summary>
    /// Seat maps built in code in the manner of sodotoa_namkhoang4_An20: a grid of
    /// sodotoa_bed_item, seat n bound to entry n of the coach's Chos through ListToObjectConverter
    /// and to the cell's ParentContext.
    /// </summary>
    internal static class SoDoToaLayout
    {
        private static readonly Color LabelColor = Color.FromRgb(62, 75, 81);
        private static readonly Color SeparatorColor = Color.FromRgb(204, 208, 212);

        /// <summary>
        /// A sleeper: compartment k holds sizes[k] berths in two tiers, numbered down each column
        /// and the columns left to right, e.g. a 6-berth compartment 1 holds 1-2 | 3-4 | 5-6.
        /// </summary>
        public static View Khoang(Cell cell, params int[] sizes)
        {
            int columns = sizes.Max() / 2;
            var grid = NewGrid(5);
            for (int c = 0; c < columns; c++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });

            int first = 1;
            for (int khoang = 0; khoang < sizes.Length; khoang++)
            {
                int top = khoang * 3;
                grid.RowDefinitions.Add(new RowDefinition { Height = 70 });
                grid.RowDefinitions.Add(new RowDefinition { Height = 70 });
                grid.RowDefinitions.Add(new RowDefinition { Height = 3 });
                for (int i = 0; i < sizes[khoang]; i++)
                    AddSeat(grid, cell, top + i % 2, i / 2, first + i);
                first += sizes[khoang];

                var label = new Label
                {
                    Text = "Khoang " + (khoang + 1).ToString(CultureInfo.InvariantCulture),
                    FontSize = 12,
                    Margin = new Thickness(5),
                    TextColor = LabelColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                grid.Children.Add(label, columns, columns + 1, top, top + 2);
                var separator = new BoxView { Color = SeparatorColor, HeightRequest = 1, VerticalOptions = LayoutOptions.Center };
                grid.Children.Add(separator, 0, columns, top + 2, top + 3);
            }
            return grid;
        }

        /// <summary>
        /// A seated coach: rows of left + right seats either side of the aisle, numbered along
        /// each row from the left, e.g. with 2 + 2 row 2 holds 5, 6 | 7, 8.
        /// </summary>
        public static View Ghe(Cell cell, int rows, int left, int right)
        {
            var grid = NewGrid(5);
            for (int c = 0; c < left + right + 1; c++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = c == left ? 20 : GridLength.Star });
            for (int r = 0; r < rows; r++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = 55 });
                for (int s = 0; s < left + right; s++)
                    AddSeat(grid, cell, r, s < left ? s : s + 1, r * (left + right) + s + 1);
            }
            return grid;
        }

        private static Grid NewGrid(double spacing)
        {
            var grid = new Grid
            {
                RowSpacing = spacing,
                ColumnSpacing = spacing,
                Margin = new Thickness(15, 10, 15, 10),
                BackgroundColor = Color.White,
                Resources = new ResourceDictionary()
            };
            grid.Resources.Add("objectConverter", new ListToObjectConverter());
            return grid;
        }

        private static void AddSeat(Grid grid, Cell cell, int row, int column, int number)
        {
            var seat = new sodotoa_bed_item();
            Grid.SetRow(seat, row);
            Grid.SetColumn(seat, column);
            seat.SetBinding(BindableObject.BindingContextProperty,
                new Binding("Chos", converter: (IValueConverter)grid.Resources["objectConverter"], converterParameter: number.ToString(CultureInfo.InvariantCulture)));
            seat.SetBinding(sodotoa_bed_item.ParentContextProperty, new Binding("ParentContext", source: cell));
            grid.Children.Add(seat);
        }
    }
}
