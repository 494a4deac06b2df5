/*
 * Builds the seat map of a 20-berth sleeper in code: five compartments of four berths, each berth
 * a sodotoa_bed_item. InitializeComponent lays out the grid and calls AddBed for each berth.
 * AddBed binds the berth's context to its entry in the coach's Chos and binds its ParentContext to
 * this cell's ParentContext. The page must bind ParentContext in before a tapped berth can reach
 * the page's view model.
 */
using AppSoatVe.Common.Helpers;
using AppSoatVe.SoatVe.Controls.SoDoToa;
using AppSoatVe.SoatVe.ViewModels;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_namkhoang4_An20 : ViewCell
    {
        /// <summary>
        /// Each compartment takes three grid rows, so the grid has 15 rows in all.
        /// </summary>
        private const int KhoangCount = 5;

        private static readonly Color LabelColor = Color.FromRgb(62, 75, 81);
        private static readonly Color SeparatorColor = Color.FromRgb(204, 208, 212);

        /// <summary>
        /// Bindable so the page can bind its seating-chart view model into each reused cell; it
        /// stays null until a binding supplies one.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(nameof(ParentContext), typeof(SoDoToaPageViewModel), typeof(sodotoa_namkhoang4_An20), null, BindingMode.TwoWay, null, propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_namkhoang4_An20()
        {
            InitializeComponent();
        }

        public SoDoToaPageViewModel ParentContext
        {
            get { return (SoDoToaPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a changed, non-null view model is handled here; null passes through untouched.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_namkhoang4_An20).ParentContext = ((SoDoToaPageViewModel)newValue);
            }
        }

        /// <summary>
        /// Column 0 is 50 wide and nothing is placed in it. Columns 1 and 2 hold the berths, and
        /// column 3 holds each compartment's label across its three rows. For compartment 0, column
        /// 1 holds berth 1 above 2 and column 2 holds berth 3 above 4. Each call sets its own row
        /// and column, so the call order does not change where a berth appears.
        /// </summary>
        private void InitializeComponent()
        {
            var objectConverter = new ListToObjectConverter();

            var grid = new Grid
            {
                RowSpacing = 5,
                ColumnSpacing = 15,
                Margin = new Thickness(15, 10, 15, 10),
                BackgroundColor = Color.White,
                Resources = new ResourceDictionary()
            };
            grid.Resources.Add("objectConverter", objectConverter);

            for (int khoang = 0; khoang < KhoangCount; khoang++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = 70 });
                grid.RowDefinitions.Add(new RowDefinition { Height = 70 });
                grid.RowDefinitions.Add(new RowDefinition { Height = 3 });
            }

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });

            for (int khoang = 0; khoang < KhoangCount; khoang++)
            {
                int top = khoang * 3;
                int firstBed = khoang * 4;

                AddBed(grid, objectConverter, top + 1, 2, firstBed + 4);
                AddBed(grid, objectConverter, top, 2, firstBed + 3);
                AddBed(grid, objectConverter, top + 1, 1, firstBed + 2);
                AddBed(grid, objectConverter, top, 1, firstBed + 1);

                var label = new Label
                {
                    Text = "Khoang " + (khoang + 1).ToString(CultureInfo.InvariantCulture),
                    FontSize = 12,
                    Margin = new Thickness(5),
                    TextColor = LabelColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(label, top);
                Grid.SetColumn(label, 3);
                Grid.SetRowSpan(label, 3);
                grid.Children.Add(label);

                var separator = new BoxView
                {
                    Color = SeparatorColor,
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(separator, top + 2);
                Grid.SetColumn(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);
            }

            View = grid;
        }

        private void AddBed(Grid grid, IValueConverter objectConverter, int row, int column, int bedNumber)
        {
            // Each berth in compartment k (0-based) sits in rows 3k and 3k+1; the third row is the
            // 3-pixel separator. Berth numbers run 4k+1 to 4k+4, e.g. compartment 2 holds berths
            // 9–12.
            var bed = new sodotoa_bed_item();
            Grid.SetRow(bed, row);
            Grid.SetColumn(bed, column);
            // The berth's binding context is the entry of Chos picked by its number, passed as an
            // invariant-culture string.
            bed.SetBinding(BindableObject.BindingContextProperty,
                new Binding("Chos", converter: objectConverter, converterParameter: bedNumber.ToString(CultureInfo.InvariantCulture)));
            // ParentContext is bound from this cell so each berth can reach the page context.
            bed.SetBinding(sodotoa_bed_item.ParentContextProperty, new Binding("ParentContext", source: this));
            grid.Children.Add(bed);
        }
    }
}
