/*
 * Builds in code a page that lists loose-goods orders on the loaded train, grouped by station,
 * with a status bar, read-only train and date fields, a kind picker, a station filter, loading and
 * empty states, and a totals row. InitializeComponent creates every element and binds it to the
 * page's binding context. ItemTemplateLoader builds each list cell and hooks the cell's binding
 * context changes to OnBindingContextChanged, which gives refusable orders a swipe action. Page
 * elements take styles only from application resources through FindResource, while cell elements
 * search the page's own elements first.
 */
using AppSoatVe.Common.Dto;
using FFImageLoading.Forms;
using Infra.Common.Form.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHangLePage : Infra.Common.Views.ChildContentPage
    {
        public ThongTinHangLePage()
        {
            // InitializeComponent is the class's own method further down, so the whole view,
            // including stackDS and the list template, exists once the constructor returns.
            InitializeComponent();
        }

        /// <summary>
        /// Clearing the selection and switching to no selection mode keeps a tapped order from
        /// staying highlighted; once the mode is None, later taps raise no selection event.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Selection can fire before the tap handler switches the mode to None; setting
        /// SelectedItem to null re-raises this event with a null item, and that second pass only
        /// repeats the same assignments.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            // This calls the page's own base method, not the cell's, and it does so on every
            // cell's context change.
            base.OnBindingContextChanged();
            // The check is on the page's binding context, not the cell's, so the refuse command
            // binding below always has a page context to resolve against.
            if (BindingContext == null) return;

            // The sender is always a ViewCell from LoadDataTemplate, because only that method
            // attaches this handler.
            var view = (ViewCell)sender;

            // Group rows and any non-order objects cast to null, so they fall through with their
            // actions already cleared.
            DonHangTheoTauItem donHang = view.BindingContext as DonHangTheoTauItem;
            // Cells are recycled while scrolling, so earlier actions are cleared before deciding;
            // an order that cannot be refused ends with no swipe action.
            view.ContextActions.Clear();
            if (donHang != null 
                && donHang.IsShowTuChoi)
            {
                var cell = (ViewCell)sender;
                cell.ContextActions.Clear();
                var deny = new MenuItem
                {
                    Text = "Từ chối",
                    IsDestructive = true,
                    IconImageSource = "ic_deny"
                };
                // The parameter binds to the cell's own order, so the page command receives the
                // swiped order.
                deny.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                // The source is the page, since the cell's context is the order, which has no
                // refuse command.
                deny.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.TuChoiDonHangCommand", source: this));
                // Rows are rebuilt on each context change, so an order that stops being refusable
                // loses this action the next time its cell is rebound.
                cell.ContextActions.Add(deny);

            }

        }

        /// <summary>
        /// Holds the page itself and is set on the first line of InitializeComponent.
        /// </summary>
        private ThongTinHangLePage thongtinhangle;
        /// <summary>
        /// The list container; its visibility follows IsShowDanhSach, and it is one of the elements
        /// whose resources row cells search for styles.
        /// </summary>
        private StackLayout stackDS;

        /// <summary>
        /// Only the first two rows hold inputs; the 5-high row fits the separator.
        /// </summary>
        private void InitializeComponent()
        {
            thongtinhangle = this;
            Title = "Thông tin hàng lẻ Lannetix";
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var titleLabel = new Label
            {
                Text = "Thông tin hàng lẻ trên tàu",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                Style = (Style)FindResource("LargeBold")
            };
            var titleView = new StackLayout { Orientation = StackOrientation.Horizontal };
            titleView.Children.Add(titleLabel);
            NavigationPage.SetTitleView(this, titleView);

            var pageLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0, 0, 0, 20),
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Status bar
            var statusFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 0,
                HasShadow = false,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            statusFrame.SetBinding(VisualElement.BackgroundColorProperty, "StatusBarColor");
            statusFrame.SetBinding(VisualElement.IsVisibleProperty, "IsShowStatusBar");
            var statusTap = new TapGestureRecognizer();
            statusTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowErrorDetail");
            statusFrame.GestureRecognizers.Add(statusTap);
            var statusLabel = new Label
            {
                HeightRequest = 15,
                Margin = new Thickness(0, 2, 0, 0),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            statusLabel.SetBinding(Label.TextProperty, "StatusBarText");
            statusLabel.SetBinding(Label.TextColorProperty, "StatusBarTextColor");
            statusFrame.Content = statusLabel;
            pageLayout.Children.Add(statusFrame);

            // Filters
            var borderColor = Color.FromHex("#CCCCCC");
            var filterGrid = new Grid
            {
                Margin = new Thickness(5, 10),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var macTauEntry = new RoundBorderEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
                TextColor = Color.Black,
                RightIconHeight = 15,
                RightIconWidth = 15,
                HeightRequest = 35,
                CornerRadius = 10,
                PaddingLeft = 10,
                PaddingRight = 10,
                KeyboardType = KeyboardTypes.Text,
                BorderColor = borderColor,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                FontFamily = (string)FindResource("SanReg"),
                Margin = new Thickness(0)
            };
            macTauEntry.SetBinding(Entry.TextProperty, "MacTau", BindingMode.TwoWay);
            Grid.SetRow(macTauEntry, 0);
            Grid.SetColumn(macTauEntry, 0);
            filterGrid.Children.Add(macTauEntry);

            var ngayXPEntry = new RoundBorderEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
                TextColor = Color.Black,
                RightIconHeight = 15,
                RightIconWidth = 15,
                HeightRequest = 35,
                CornerRadius = 10,
                PaddingLeft = 10,
                PaddingRight = 10,
                BorderColor = borderColor,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                FontFamily = (string)FindResource("SanReg"),
                Margin = new Thickness(0)
            };
            ngayXPEntry.SetBinding(Entry.TextProperty, "NgayXP", BindingMode.TwoWay, stringFormat: "{0:dd/MM/yyyy}");
            Grid.SetRow(ngayXPEntry, 0);
            Grid.SetColumn(ngayXPEntry, 1);
            filterGrid.Children.Add(ngayXPEntry);

            var loaiPicker = new RoundBorderPicker
            {
                FontSize = 14,
                Margin = new Thickness(0),
                TextColor = Color.Black,
                RightIcon = "ic_arrow_drop_down",
                RightIconHeight = 15,
                RightIconWidth = 15,
                HeightRequest = 35,
                CornerRadius = 10,
                PaddingLeft = 10,
                PaddingRight = 10,
                BorderColor = borderColor,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = (string)FindResource("SanReg"),
                Title = "Chọn kiểu"
            };
            loaiPicker.SetBinding(Picker.SelectedIndexProperty, "Loai", BindingMode.TwoWay);
            loaiPicker.Items.Add("Đã xuống");
            loaiPicker.Items.Add("Trên tàu");
            loaiPicker.Items.Add("Dự kiến lên tàu");
            Grid.SetRow(loaiPicker, 1);
            Grid.SetColumn(loaiPicker, 0);
            filterGrid.Children.Add(loaiPicker);

            var gaXuongFrame = new Frame
            {
                Margin = new Thickness(5, 0, 0, 0),
                HasShadow = false,
                BorderColor = borderColor,
                CornerRadius = 10,
                Padding = new Thickness(1, 0)
            };
            gaXuongFrame.SetBinding(VisualElement.IsVisibleProperty, "IsShowFilter");
            var gaXuongFrameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            gaXuongFrameTap.SetBinding(TapGestureRecognizer.CommandProperty, "TimKiemGaXuongCommand");
            gaXuongFrame.GestureRecognizers.Add(gaXuongFrameTap);
            var gaXuongLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 15,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(gaXuongLabel, 1);
            Grid.SetColumn(gaXuongLabel, 1);
            gaXuongLabel.SetBinding(Label.TextProperty, "GaXuongText");
            var gaXuongLabelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            gaXuongLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, "TimKiemGaXuongCommand");
            gaXuongLabel.GestureRecognizers.Add(gaXuongLabelTap);
            gaXuongFrame.Content = gaXuongLabel;
            Grid.SetRow(gaXuongFrame, 1);
            Grid.SetColumn(gaXuongFrame, 1);
            filterGrid.Children.Add(gaXuongFrame);

            var separator = new BoxView
            {
                BackgroundColor = Color.FromHex("#CCD0D4"),
                WidthRequest = 100,
                HeightRequest = 10
            };
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            filterGrid.Children.Add(separator);
            pageLayout.Children.Add(filterGrid);

            // Loading indicator
            var loadingLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            loadingLayout.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            loadingLayout.Children.Add(new CachedImage
            {
                Source = "ic_startup",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 100, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 40,
                WidthRequest = 40,
                Aspect = Aspect.AspectFit
            });
            loadingLayout.Children.Add(new Label
            {
                Text = "Đang tải dữ liệu...",
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            });
            pageLayout.Children.Add(loadingLayout);

            var emptyLabel = new Label
            {
                Text = "Không có dữ liệu thông tin hàng lẻ.",
                Style = (Style)FindResource("LargeBold"),
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsKhongCoDuLieu");
            pageLayout.Children.Add(emptyLabel);

            // List
            stackDS = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(5)
            };
            stackDS.SetBinding(VisualElement.IsVisibleProperty, "IsShowDanhSach");

            var headerGrid = CreateListGrid(35);
            headerGrid.Children.Add(CreateSummaryLabel("STT", 0, TextAlignment.Center, new Thickness(10, 0, 0, 0)));
            headerGrid.Children.Add(CreateSummaryLabel("Thông tin", 1, TextAlignment.Center, new Thickness(0)));
            headerGrid.Children.Add(CreateSummaryLabel("Số kiện", 2, TextAlignment.Center, new Thickness(0)));
            headerGrid.Children.Add(CreateSummaryLabel("Tr.L", 3, TextAlignment.End, new Thickness(0)));
            headerGrid.Children.Add(CreateSummaryLabel("Tổng tiền", 4, TextAlignment.End, new Thickness(0)));
            stackDS.Children.Add(headerGrid);

            var listView = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Data");
            listView.ItemSelected += ListView_ItemSelected;
            listView.ItemTapped += ListView_ItemTapped;
            var itemTemplateLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, listView, stackDS, pageLayout, this };
            listView.ItemTemplate = itemTemplate;
            stackDS.Children.Add(listView);

            var totalGrid = CreateListGrid(GridLength.Auto);
            totalGrid.Margin = new Thickness(0, 5);
            var totalLabel = CreateSummaryLabel("Tổng cộng", 0, TextAlignment.Start, new Thickness(10, 0, 0, 0));
            Grid.SetColumnSpan(totalLabel, 2);
            totalGrid.Children.Add(totalLabel);
            var trongLuongLabel = CreateSummaryLabel(null, 3, TextAlignment.End, new Thickness(0));
            trongLuongLabel.SetBinding(Label.TextProperty, "TrongLuongText");
            totalGrid.Children.Add(trongLuongLabel);
            var thanhTienLabel = CreateSummaryLabel(null, 4, TextAlignment.End, new Thickness(0));
            thanhTienLabel.SetBinding(Label.TextProperty, "ThanhTienText");
            totalGrid.Children.Add(thanhTienLabel);
            stackDS.Children.Add(totalGrid);

            pageLayout.Children.Add(stackDS);
            Content = pageLayout;
        }

        /// <summary>
        /// Header and totals rows both use this grid so their five columns stay aligned: 40 for
        /// STT, a star column for details, then 50, 60 and 70 for count, weight and amount.
        /// </summary>
        private static Grid CreateListGrid(GridLength rowHeight)
        {
            // Called twice: with 35 for the fixed-height header and with Auto for the totals row,
            // which sizes to its labels.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = rowHeight });
            // Integer widths convert to absolute GridLengths; for example, on a 360-wide screen
            // the list is 350 wide after stackDS's margin of 5 on each side, leaving 350 − 220 =
            // 130 for the star column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });
            return grid;
        }

        /// <summary>
        /// Static, so styles come only from application resources through FindResource; page or
        /// layout resources are never searched here.
        /// </summary>
        private static Label CreateSummaryLabel(string text, int column, TextAlignment alignment, Thickness margin)
        {
            // FontSize is a local value, so it overrides any font size the MedBold style sets.
            var label = new Label
            {
                HorizontalTextAlignment = alignment,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = margin,
                Style = (Style)FindResource("MedBold"),
                FontSize = 14
            };
            // A null text leaves Text unset, so a later binding such as TrongLuongText supplies
            // the value.
            if (text != null)
            {
                label.Text = text;
            }
            // Every summary label sits in row 0; a caller that needs a wider cell sets the span
            // after this returns, as the totals label does with 2.
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            return label;
        }

        /// <summary>
        /// The style and font keys must exist in application resources; a missing key throws
        /// KeyNotFoundException while the page is being built. A font key loaded from XAML at run
        /// time is an OnPlatform&lt;string&gt;, read as its value for this platform.
        /// </summary>
        private static object FindResource(string key)
        {
            // The indexer is read twice; any value that is not a font is returned unchanged, and
            // the caller's cast decides its type, so a key holding the wrong kind of value throws
            // InvalidCastException at that cast.
            return Application.Current.Resources[key] is OnPlatform<string> font ? (string)font : Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds the list's rows; root is the page whose handler each cell reports its binding
        /// context to, parentValues the elements whose resources are searched for styles.
        /// </summary>
        private sealed partial class ItemTemplateLoader
        {
            /// <summary>
            /// Set in the object initializer before the template can run; LoadDataTemplate
            /// dereferences it when it hooks the handler.
            /// </summary>
            internal ThongTinHangLePage root;
            /// <summary>
            /// Assigned after the DataTemplate is created but before the template is handed to the
            /// list, so it is filled before any cell is built; it holds the template, list,
            /// stackDS, pageLayout and page in that order, and the template is skipped because it
            /// is not a VisualElement, so the search runs from the nearest element outward.
            /// </summary>
            internal object[] parentValues;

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

                // The 5 top and bottom margin spaces rows apart, because the grid has only one
                // auto-height row.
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

                // Shows the order's index; its left margin of 10 matches the header's STT label,
                // so numbers line up under it.
                var indexLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = FindStyle("MedReg")
                };
                indexLabel.SetBinding(Label.TextProperty, "Index");
                indexStack.Children.Add(indexLabel);

                // Two auto rows let the bound Grid.Row values stack the depot and train icons, and
                // the 40 width matches the outer column 0.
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
                // Sits in the same cell as the bold label above; IsNotGroup must be the inverse of
                // IsGroup, or both labels draw over each other.
                grid.Children.Add(CreateValueLabel(3, "TrongLuongText", "IsNotGroup", TextAlignment.End, "MedReg"));
                grid.Children.Add(CreateValueLabel(4, "ThanhTienText", "IsGroup", TextAlignment.End, "MedBold"));
                grid.Children.Add(CreateValueLabel(4, "ThanhTienText", "IsNotGroup", TextAlignment.End, "MedReg"));

                // The view is assigned last, after every child and binding is in place, so the
                // cell is returned complete.
                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Static because it needs no styles; only the bound row and source vary per item.
            /// </summary>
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

            /// <summary>
            /// An instance method, unlike CreateIcon, because FindStyle reads this loader's
            /// parentValues.
            /// </summary>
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
                // Before parentValues is assigned, only application resources are searched.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // The first dictionary holding the key ends the search: if its value is
                        // not a Style, null is returned even when the application resources hold a
                        // Style under the same key.
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                            return value as Style;
                    }
                }

                // The null-conditional access means a missing Application.Current gives a null
                // style instead of an exception, unlike the page's FindResource.
                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue as Style;

                // A missing style leaves the label with default styling rather than failing.
                return null;
            }
        }
    }
}
