using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHangLePage : ChildContentPage
    {
        private sealed partial class p
        {
            /// <summary>
            /// Builds one list cell that serves both station group rows and item rows; every
            /// element is created once and the row kind only toggles visibility through the IsGroup
            /// and IsNotGroup bindings.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // Hooked before the view is built so the root page sees every binding context
                // change of the cell.
                cell.BindingContextChanged += root.OnBindingContextChanged;

                var grid = new Grid { Margin = new Thickness(0, 5) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Fixed widths of 40, 50, 60 and 70 keep the value columns lined up from row to
                // row; only the details column stretches.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });

                // Station group header
                var groupLabel = new Label
                {
                    Margin = new Thickness(10),
                    Style = FindStyle("MedBold"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(groupLabel, 0);
                Grid.SetColumn(groupLabel, 0);
                // Spans the index, details and parcel columns (40 + star + 50) so the station name
                // has room, leaving weight and amount in columns 3 and 4 for the group totals.
                Grid.SetColumnSpan(groupLabel, 3);
                groupLabel.SetBinding(Label.TextProperty, "TenGaGroup");
                groupLabel.SetBinding(VisualElement.IsVisibleProperty, "IsGroup");
                grid.Children.Add(groupLabel);

                // Index and confirmation icons
                var indexStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetRow(indexStack, 0);
                Grid.SetColumn(indexStack, 0);
                // Shares column 0 with the group label; the opposite visibility bindings keep them
                // from drawing over each other.
                indexStack.SetBinding(VisualElement.IsVisibleProperty, "IsNotGroup");

                var indexLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = FindStyle("MedReg")
                };
                indexLabel.SetBinding(Label.TextProperty, "Index");
                indexStack.Children.Add(indexLabel);

                var iconGrid = new Grid { RowSpacing = 0 };
                iconGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                iconGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                iconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                iconGrid.Children.Add(CreateIcon("IndexIconKhoDaXN", "IconKhoDaXN"));
                iconGrid.Children.Add(CreateIcon("IndexIconTauDaXN", "IconTauDaXN"));
                indexStack.Children.Add(iconGrid);
                grid.Children.Add(indexStack);

                // Item details
                var infoStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(infoStack, 0);
                Grid.SetColumn(infoStack, 1);
                infoStack.SetBinding(VisualElement.IsVisibleProperty, "IsNotGroup");

                var infoLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Style = FindStyle("SmallReg")
                };
                infoLabel.SetBinding(Label.TextProperty, "ThongTinText");
                infoStack.Children.Add(infoLabel);
                grid.Children.Add(infoStack);

                // Parcel count, weight and amount
                grid.Children.Add(CreateValueLabel(2, "SoLuongKien", "IsNotGroup", TextAlignment.Center, "MedReg"));
                // Weight and amount each get two labels in the same cell, one bold for group rows
                // and one regular for item rows; only one of each pair is visible for a given row.
                grid.Children.Add(CreateValueLabel(3, "TrongLuongText", "IsGroup", TextAlignment.End, "MedBold"));
                grid.Children.Add(CreateValueLabel(3, "TrongLuongText", "IsNotGroup", TextAlignment.End, "MedReg"));
                grid.Children.Add(CreateValueLabel(4, "ThanhTienText", "IsGroup", TextAlignment.End, "MedBold"));
                grid.Children.Add(CreateValueLabel(4, "ThanhTienText", "IsNotGroup", TextAlignment.End, "MedReg"));

                cell.View = grid;
                return cell;
            }

            private static Image CreateIcon(string rowPath, string sourcePath)
            {
                var image = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(10, 2, 0, 0),
                    HeightRequest = 20,
                    WidthRequest = 20
                };
                // The row is bound rather than fixed, so the item decides which of the two icon
                // rows each icon sits in; both icons share column 0.
                image.SetBinding(Grid.RowProperty, rowPath);
                Grid.SetColumn(image, 0);
                image.SetBinding(Image.SourceProperty, sourcePath);
                return image;
            }

            private Label CreateValueLabel(int column, string textPath, string visiblePath, TextAlignment horizontal, string styleKey)
            {
                var label = new Label
                {
                    HorizontalTextAlignment = horizontal,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = FindStyle(styleKey),
                    FontSize = 14
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                label.SetBinding(Label.TextProperty, textPath);
                label.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return label;
            }

            /// <summary>
            /// Looks through parentValues in order and takes the first resource dictionary holding
            /// the key, then falls back to the application resources; returns null when neither has
            /// it or the value is not a Style.
            /// </summary>
            private Style FindStyle(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                            return value as Style;
                    }
                }

                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue as Style;

                // A missing style leaves the label with default styling rather than failing.
                return null;
            }
        }
    }
}
