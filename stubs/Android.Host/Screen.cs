// Part of the Android stand-in (the host), written for this app: the device's screen as text. It lists the page on
// screen (title, then its visible views in order, numbered), the open alerts and action sheets, and does the user's
// touches on those numbers, raising what a touch raises on Android.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using MotionEvent = Android.Views.MotionEvent;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using InputKitRadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace AndroidHost
{
    internal sealed class Screen
    {
        /// <summary>What a number of the last screen stands for: a view, or an item of a list view.</summary>
        private sealed record Target(VisualElement View, string Text, int Group = -1, int Index = -1, Cell Cell = null, MenuItem Action = null);

        private readonly Dictionary<string, Target> _targets = new Dictionary<string, Target>();
        private StringBuilder _text;

        internal string Render()
        {
            _targets.Clear();
            _text = new StringBuilder();
            // An activity of another app (the camera, the gallery) is on top of the app.
            if (HeadlessScreen.OtherApp is string other) return $"== {other} ==\n     (camera FILE | gallery FILE… | back)\n";
            Page page = HeadlessScreen.CurrentPage;
            if (page == null) return "(nothing on screen)\n";
            string menu = Xamarin.Forms.Application.Current.MainPage is FlyoutPage flyout ? (flyout.IsPresented ? "   [menu open]" : "   [menu]") : "";
            _text.AppendLine($"== {page.Title} =={menu}");
            if (page is ZXing.Net.Mobile.Forms.ZXingScannerPage scannerPage)
                _text.AppendLine($"     [camera] {(scannerPage.IsScanning ? "scanning (camera FILE)" : "off")}");
            if (NavigationPage.GetTitleView(page) is View titleView) Walk(titleView, false);
            foreach (Element child in ((IElementController)page).LogicalChildren) Walk(child, false);
            foreach (HeadlessDialog dialog in HeadlessScreen.Dialogs)
                _text.AppendLine((dialog.Accept == null && dialog.Message == null ? "sheet: " : "alert: ") + dialog.Title
                    + (string.IsNullOrEmpty(dialog.Message) ? "" : " - " + dialog.Message) + "  " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
            if (HeadlessScreen.KeyboardShown) _text.AppendLine("(keyboard)");
            return _text.ToString();
        }

        private void Walk(Element element, bool inTap)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            switch (element)
            {
                case Label label:
                    if (Tappable(label)) Add(label, "tap", Text(label));
                    else if (!inTap && !string.IsNullOrWhiteSpace(Text(label))) Add(label, "label", Text(label));
                    return;
                case Entry entry:
                    Add(entry, "entry", Input(entry.Text, entry.Placeholder, entry.IsPassword));
                    return;
                case Editor editor:
                    Add(editor, "editor", Input(editor.Text, editor.Placeholder, false));
                    return;
                case SearchBar search:
                    Add(search, "search", Input(search.Text, search.Placeholder, false));
                    return;
                case Button button:
                    Add(button, "button", button.Text);
                    return;
                case ImageButton imageButton:
                    Add(imageButton, "button", "image " + Source(imageButton.Source));
                    return;
                case Picker picker:
                    Add(picker, "picker", (string.IsNullOrEmpty(picker.Title) ? "" : picker.Title + ": ")
                        + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")
                        + (picker.IsFocused ? "   (open: pick " + Number + " ITEM)" : ""));
                    if (picker.IsFocused)
                        for (int i = 0; i < picker.Items.Count; i++) _text.AppendLine($"        {i + 1}) {picker.Items[i]}");
                    return;
                case DatePicker date:
                    Add(date, "date", date.Date.ToString(date.Format ?? "d", CultureInfo.InvariantCulture));
                    return;
                case TimePicker time:
                    Add(time, "time", DateTime.Today.Add(time.Time).ToString(time.Format ?? "t", CultureInfo.InvariantCulture));
                    return;
                case Switch toggle:
                    Add(toggle, "switch", toggle.IsToggled ? "on" : "off");
                    return;
                case CheckBox check:
                    Add(check, "check", check.IsChecked ? "[x]" : "[ ]");
                    return;
                case Xamarin.Forms.RadioButton radio:
                    Add(radio, "radio", (radio.IsChecked ? "(o) " : "( ) ") + radio.Content);
                    return;
                case InputKitRadioButton radio:
                    Add(radio, "radio", (radio.IsChecked ? "(o) " : "( ) ") + radio.Text);
                    return;
                case ListView list:
                    List(list);
                    return;
                case WebView web:
                    Add(web, "web", web.Source is UrlWebViewSource url ? url.Url : "(html)");
                    return;
                case ZXing.Net.Mobile.Forms.ZXingScannerView scanner:
                    Add(scanner, "camera", scanner.IsScanning ? "scanning (camera FILE)" : "off");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) _text.AppendLine("     (loading…)");
                    return;
                case Image image:
                    if (Tappable(image)) Add(image, "tap", "image " + Source(image.Source));
                    else if (image.Source is UriImageSource) _text.AppendLine("     [image] " + Source(image.Source));
                    return;
                case CarouselView carousel:
                    // The pictures of a carousel, by their sources; the one shown is marked.
                    List<object> pictures = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    _text.AppendLine($"     [carousel] {carousel.Position + 1}/{pictures.Count}");
                    for (int i = 0; i < pictures.Count; i++) _text.AppendLine((i == carousel.Position ? "     > " : "       ") + pictures[i]);
                    return;
            }
            if (element is View view && !inTap && Tappable(view))
            {
                Add(view, "tap", string.Join(" | ", Texts(view)));
                inTap = true;
            }
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is Grid) children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
            foreach (Element child in children.ToList()) Walk(child, inTap);
        }

        private void List(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int number = Add(list, "list", list.IsGroupingEnabled ? $"{items.Count} groups" : $"{items.Count} items");
            int m = 0;
            if (list.IsGroupingEnabled)
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    _text.AppendLine($"       -- {CellText(group.HeaderContent)} --");
                    for (int i = 0; i < group.Count; i++) Item(number, ++m, new Target(list, CellText(group[i]), g, i, group[i]));
                }
            else
                for (int i = 0; i < items.Count; i++) Item(number, ++m, new Target(list, CellText(items[i]), -1, i, items[i]));
            if (m == 0) _text.AppendLine("       (empty)");
        }

        private void Item(int list, int m, Target target)
        {
            _targets[list + "." + m] = target;
            _text.AppendLine($"{list,5}.{m} {target.Text}");
            // The row's context actions (a long press shows them), then what it holds that takes a touch of its own (a
            // tappable view, a button): N.M.K.
            int k = 0;
            foreach (MenuItem action in target.Cell?.ContextActions ?? Enumerable.Empty<MenuItem>())
            {
                _targets[$"{list}.{m}.{++k}"] = target with { Text = action.Text, Action = action };
                _text.AppendLine($"{"",7}{list}.{m}.{k} [action] {action.Text}");
            }
            if (!(target.Cell is ViewCell { View: View row })) return;
            foreach (VisualElement view in new Element[] { row }.Concat(((IElementController)row).Descendants()).OfType<VisualElement>()
                .Where(v => v.IsVisible && (v is Button || v is ImageButton || v is View tapped && Tappable(tapped))))
            {
                string text = view is Button button ? button.Text : string.Join(" | ", Texts(view));
                _targets[$"{list}.{m}.{++k}"] = new Target(view, text);
                _text.AppendLine($"{"",7}{list}.{m}.{k} [tap] {text}");
            }
        }

        private int Number => _targets.Count(t => !t.Key.Contains('.')) + 1;

        private int Add(VisualElement view, string kind, string text)
        {
            int number = Number;
            _targets[number.ToString()] = new Target(view, text);
            _text.AppendLine($"{number,4}. [{kind}] {text}{(view.IsEnabled ? "" : " (disabled)")}");
            return number;
        }

        private static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static string Text(Label label) => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        private static string Input(string text, string placeholder, bool password)
            => string.IsNullOrEmpty(text) ? $"({placeholder})" : "\"" + (password ? new string('•', text.Length) : text) + "\"";

        private static string Source(ImageSource source) => source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : "";

        /// <summary>The texts shown inside a view (its visible labels, else its images), in order.</summary>
        private static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            if (element is Label label && !string.IsNullOrWhiteSpace(Text(label))) yield return Text(label);
            else if (element is Button button) yield return button.Text;
            else if (element is Image image && image.Source != null) yield return "image " + Source(image.Source);
            else
            {
                IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
                if (element is Grid) children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
                foreach (string text in children.SelectMany(Texts)) yield return text;
            }
        }

        private static string CellText(Cell cell) => cell switch
        {
            TextCell text => text.Text + (string.IsNullOrEmpty(text.Detail) ? "" : " | " + text.Detail),
            ViewCell view => view.View == null ? "" : string.Join(" | ", Texts(view.View)),
            _ => ""
        };

        /// <summary>The view (or list item) of that number on the last screen, else the first one showing exactly that text.</summary>
        private Target Find(string number)
            => _targets.TryGetValue(number, out Target target) ? target
                : _targets.Values.FirstOrDefault(t => t.Text == number) ?? throw new ArgumentException("no " + number + " on the screen");

        /// <summary>A touch on the view: through the activity, which moves the focus as Android does.</summary>
        private static void Touch(Activity activity, VisualElement view, Action action)
        {
            if (!view.IsEnabled) throw new InvalidOperationException("it is disabled");
            activity.DispatchTouchEvent(new MotionEvent(view, action));
        }

        internal void Tap(Activity activity, string number)
        {
            Target target = Find(number);
            VisualElement view = target.View;
            Touch(activity, view, () =>
            {
                switch (view)
                {
                    case ListView when target.Action != null:
                        ((IMenuItemController)target.Action).Activate();
                        break;
                    case ListView list when target.Cell != null:
                        if (target.Group >= 0) list.NotifyRowTapped(target.Group, target.Index, target.Cell);
                        else list.NotifyRowTapped(target.Index, target.Cell);
                        break;
                    case Button button:
                        button.SendClicked();
                        break;
                    case ImageButton imageButton:
                        imageButton.SendClicked();
                        break;
                    case Xamarin.Forms.RadioButton radio:
                        radio.IsChecked = true;
                        break;
                    case InputKitRadioButton radio:
                        radio.IsChecked = true;
                        break;
                    case Switch toggle:
                        toggle.IsToggled = !toggle.IsToggled;
                        break;
                    case CheckBox check:
                        check.IsChecked = !check.IsChecked;
                        break;
                    case View tapped when Tappable(tapped):
                        foreach (TapGestureRecognizer tap in tapped.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(tapped);
                        break;
                    case InputView or SearchBar or Picker or DatePicker or TimePicker:
                        HeadlessScreen.SetFocus(view, true);
                        break;
                    default:
                        throw new InvalidOperationException(number + " does nothing when tapped");
                }
            });
        }

        /// <summary>Touches the input, types the text into it and presses the keyboard's Done key.</summary>
        internal void Type(Activity activity, string number, string text)
        {
            VisualElement view = Find(number).View;
            if (!(view is InputView || view is SearchBar)) throw new InvalidOperationException(number + " is not a text input");
            Touch(activity, view, () => HeadlessScreen.SetFocus(view, true));
            if (view is InputView input) input.Text = text;
            if (view is SearchBar search)
            {
                search.Text = text;
                search.OnSearchButtonPressed();
            }
            if (view is Entry entry) entry.SendCompleted();
            HeadlessScreen.ShowKeyboard(false);
        }

        /// <summary>Opens the picker and picks the item (its text, else its number); without an item it stays open.</summary>
        internal void Pick(Activity activity, string number, string item)
        {
            VisualElement view = Find(number).View;
            Touch(activity, view, () => HeadlessScreen.SetFocus(view, true));
            if (item == null) return;
            switch (view)
            {
                case Picker picker:
                    int index = picker.Items.IndexOf(item);
                    if (index < 0 && int.TryParse(item, out int n) && n >= 1 && n <= picker.Items.Count) index = n - 1;
                    if (index < 0) throw new ArgumentException($"no '{item}' in {number}");
                    picker.SelectedIndex = index;
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(item, CultureInfo.InvariantCulture);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(item, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new InvalidOperationException(number + " is not a picker");
            }
            HeadlessScreen.SetFocus(view, false);
        }

        internal void Toggle(Activity activity, string number)
        {
            VisualElement view = Find(number).View;
            if (!(view is Switch || view is CheckBox)) throw new InvalidOperationException(number + " is not a switch");
            Tap(activity, number);
        }
    }
}
