/*
 * Declares input controls and a label whose border, padding and icon settings are plain properties
 * for platform renderers to read, plus FocusControl, which remembers the entry or editor that has
 * focus. The entry and editor register with FocusControl in their constructors. Focus sets the
 * shared static FocusedObject, and losing focus clears it only if it still points at that control.
 * The pickers and the label are not tracked. Because the settings are plain CLR properties rather
 * than bindable ones, they raise no change notification and cannot be targets of XAML bindings.
 */
using Xamarin.Forms;

namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// Entry drawn with a rounded border, inner padding and optional icons by the platform
    /// renderer. KeepKeyboardShow keeps the soft keyboard open while the entry has focus.
    /// </summary>
    public class RoundBorderEntry : Entry
    {
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public double CornerRadius { get; set; }
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
        public double PaddingTop { get; set; }
        public double PaddingBottom { get; set; }
        public string LeftIcon { get; set; }
        public double LeftIconHeight { get; set; }
        public double LeftIconWidth { get; set; }
        public double LeftIconPadding { get; set; }
        public double RightIconHeight { get; set; }
        public double RightIconWidth { get; set; }
        public bool KeepKeyboardShow { get; set; }
        public KeyboardTypes KeyboardType { get; set; } = KeyboardTypes.Text;
        public KeyboardActions KeyboardAction { get; set; } = KeyboardActions.Done;

        public RoundBorderEntry()
        {
            // Without this call FocusedObject would never point at this entry.
            FocusControl.Track(this);
        }
    }

    public class RoundBorderEditor : Editor
    {
        /// <summary>
        /// Unlike the entry, the editor gets no border settings here, only the keyboard flag and
        /// focus tracking.
        /// </summary>
        public bool KeepKeyboardShow { get; set; }

        public RoundBorderEditor()
        {
            FocusControl.Track(this);
        }
    }

    /// <summary>
    /// The pickers are not passed to Track, so FocusedObject never points at one of them.
    /// </summary>
    public class RoundBorderPicker : Picker
    {
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public double CornerRadius { get; set; }
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
        public string RightIcon { get; set; }
        public double RightIconHeight { get; set; }
        public double RightIconWidth { get; set; }
    }

    public class RoundBorderDatePicker : DatePicker
    {
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public double CornerRadius { get; set; }
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
        public double PaddingTop { get; set; }
        public double PaddingBottom { get; set; }
    }

    public class RoundBorderTimePicker : TimePicker
    {
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public double CornerRadius { get; set; }
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
    }

    /// <summary>
    /// Label on a rounded background of colour BgrColor.
    /// </summary>
    public class RoundBorderLabel : Label
    {
        public Color BgrColor { get; set; }
        public double CornerRadius { get; set; }
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
        public double PaddingTop { get; set; }
        public double PaddingBottom { get; set; }
    }

    /// <summary>
    /// The input control that has focus now, or null.
    /// </summary>
    public static class FocusControl
    {
        /// <summary>
        /// Shared by every tracked control; it holds whichever control raised Focused last, until
        /// that control loses focus.
        /// </summary>
        public static object FocusedObject { get; private set; }

        /// <summary>
        /// Each call adds another pair of handlers, so tracking one control twice would attach both
        /// handlers twice.
        /// </summary>
        internal static void Track(VisualElement control)
        {
            control.Focused += (s, e) => FocusedObject = control;
            // The check keeps the result right in either event order: when focus moves from entry
            // A to entry B and B's Focused fires before A's Unfocused, A must not wipe out B.
            control.Unfocused += (s, e) => { if (FocusedObject == control) FocusedObject = null; };
        }
    }
}
