/*
 * Behavior for an Entry that keeps its text made only of digits and not exactly "0", trimming the
 * newest character whenever an edit breaks that rule.
 */
using System.Linq;
using Xamarin.Forms;

namespace AppSoatVe.BaoCao.Effects
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        /// <summary>
        /// Setting Text raises TextChanged again, so one character is trimmed per pass until the
        /// text is valid or empty. For example "0" becomes "", "12ab" becomes "12" and "00" is
        /// kept. Whitespace-only text is never trimmed.
        /// </summary>
        static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x)) && args.NewTextValue != "0"; //Make sure all characters are numbers

                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
    }
}
