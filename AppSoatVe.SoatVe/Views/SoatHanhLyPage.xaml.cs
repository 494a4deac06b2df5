/*
 * Shows a list whose rows are built in code rather than in XAML, and turns off row selection in
 * that list. CreateHanhLyItemTemplate gives every row one five-column grid. Group-header rows and
 * item rows share that grid, and each part shows or hides itself through the IsGroup and
 * IsNotGroup bindings. Each cell rebuilds its context menu whenever its binding context changes.
 * That menu gets a reject action, which calls a command on the page's own BindingContext and
 * passes the row item to it.
 */
using AppSoatVe.Common.Dto;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoatHanhLyPage : Infra.Common.Views.ChildContentPage
    {
        public SoatHanhLyPage()
        {
            // This must run before the constructor reads stackDS, because the XAML elements do not
            // exist until it has run.
            InitializeComponent();
            // The list in the XAML has no template of its own: its rows are built in code.
            ((ListView)stackDS.Children[1]).ItemTemplate = CreateHanhLyItemTemplate();
        }

        /// <summary>
        /// Setting SelectedItem to null removes the highlight from the tapped row, and switching
        /// SelectionMode to None stops later taps from selecting rows.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Clearing the selection here raises ItemSelected again with a null item, and this handler
        /// then simply sets null again.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        private void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            base.OnBindingContextChanged();
            // This null check looks at the page's BindingContext, not the cell's, so no menu is
            // built while the page has no context.
            if (BindingContext == null)
            {
                return;
            }

            ViewCell viewCell = (ViewCell)sender;
            KienHangTheoTauItem kienHangItem = viewCell.BindingContext as KienHangTheoTauItem;
            // Clearing first keeps actions from piling up when a cell is given a new item, and
            // removes the reject action from items that no longer allow it.
            viewCell.ContextActions.Clear();

            // Only a KienHangTheoTauItem with IsShowTuChoi set gets the reject action; any other
            // context leaves the cell with no actions.
            if (kienHangItem != null && kienHangItem.IsShowTuChoi)
            {
                ViewCell cell = (ViewCell)sender;
                cell.ContextActions.Clear();
                var deleteAction = new MenuItem()
                {
                    Text = "Từ chối",
                    IsDestructive = true,
                    IconImageSource = "ic_deny"
                };
                // The path "." passes the row item itself to the command.
                deleteAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                // The cell's BindingContext is the row item, so the command path is resolved
                // against the page itself, through the page's BindingContext.
                deleteAction.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.TuChoiKienHangCommand", source: this));
                cell.ContextActions.Add(deleteAction);
            }
        }

        private DataTemplate CreateHanhLyItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                // Each new cell subscribes once, and the handler then runs again every time the
                // cell receives a different item.
                cell.BindingContextChanged += OnBindingContextChanged;

                var grid = new Grid { Margin = new Thickness(0, 5) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Column widths are 40 for the index, the remaining space for details, 50 for
                // weight, 70 for amount and 80 for station.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

                // Group header: station name
                var tenGaGroupLabel = new Label
                {
                    Margin = new Thickness(10),
                    Style = FindStyle("MedBold"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(tenGaGroupLabel, 0);
                Grid.SetColumn(tenGaGroupLabel, 0);
                // Spanning columns 0 to 2 lets the header cover the index, detail and weight
                // columns, which item rows use; group rows show their weight and amount in bold
                // through the labels added below.
                Grid.SetColumnSpan(tenGaGroupLabel, 3);
                tenGaGroupLabel.SetBinding(Label.TextProperty, "TenGaGroup");
                tenGaGroupLabel.SetBinding(VisualElement.IsVisibleProperty, "IsGroup");
                grid.Children.Add(tenGaGroupLabel);

                // Item index with confirmation icons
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
                // The row of each icon comes from the item instead of being fixed, so the data
                // decides the order of the two icons, and they overlap if both report the same
                // row.
                iconGrid.Children.Add(CreateIcon("IndexIconKhoDaXN", "IconKhoDaXN"));
                iconGrid.Children.Add(CreateIcon("IndexIconTauDaXN", "IconTauDaXN"));
                indexStack.Children.Add(iconGrid);
                grid.Children.Add(indexStack);

                // Item details
                var thongTinStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(thongTinStack, 0);
                Grid.SetColumn(thongTinStack, 1);
                thongTinStack.SetBinding(VisualElement.IsVisibleProperty, "IsNotGroup");

                var thongTinLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Style = FindStyle("SmallReg")
                };
                thongTinLabel.SetBinding(Label.TextProperty, "ThongTinText");
                thongTinStack.Children.Add(thongTinLabel);
                grid.Children.Add(thongTinStack);

                // Each value column has a bold label for group rows and a regular label for item
                // rows. Only one of the pair shows at a time, as long as IsGroup and IsNotGroup
                // stay opposite.
                grid.Children.Add(CreateValueLabel(2, "TrongLuongText", "IsGroup", TextAlignment.End, "MedBold"));
                grid.Children.Add(CreateValueLabel(2, "TrongLuongText", "IsNotGroup", TextAlignment.End, "MedReg"));
                grid.Children.Add(CreateValueLabel(3, "ThanhTienText", "IsGroup", TextAlignment.End, "MedBold"));
                grid.Children.Add(CreateValueLabel(3, "ThanhTienText", "IsNotGroup", TextAlignment.End, "MedReg"));
                grid.Children.Add(CreateValueLabel(4, "TenGaHienThi", "IsNotGroup", TextAlignment.Center, "MedReg"));

                cell.View = grid;
                return cell;
            });
        }

        private Image CreateIcon(string rowPath, string sourcePath)
        {
            var icon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 2, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 20,
                WidthRequest = 20
            };
            // The row is bound from the data while the column is fixed at 0, the only column of
            // the icon grid.
            icon.SetBinding(Grid.RowProperty, rowPath);
            Grid.SetColumn(icon, 0);
            icon.SetBinding(Image.SourceProperty, sourcePath);
            return icon;
        }

        private Label CreateValueLabel(int column, string textPath, string visiblePath, TextAlignment horizontalAlignment, string styleKey)
        {
            var label = new Label
            {
                HorizontalTextAlignment = horizontalAlignment,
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

        private Style FindStyle(string key)
        {
            // Page resources take priority over application-wide ones with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            // The application dictionary is read without a check, and the cast assumes the entry
            // is a Style.
            return (Style)Application.Current.Resources[key];
        }
    }
}
