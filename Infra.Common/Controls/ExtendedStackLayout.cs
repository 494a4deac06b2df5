/*
 * Turns a collection into one child view per item by handing both settings to Xamarin.Forms'
 * BindableLayout; ItemsSource keeps its value in a bindable property and forwards it, while
 * ItemTemplate is stored only as BindableLayout's attached value.
 */
using System.Collections;
using Xamarin.Forms;

namespace Infra.Common.Controls
{
    /// <summary>
    /// StackLayout that makes one child from ItemTemplate per item of ItemsSource.
    /// </summary>
    public class ExtendedStackLayout : StackLayout
    {
        /// <summary>
        /// The callback fires only when the value really changes, so assigning the same collection
        /// again does not rebuild the children.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ExtendedStackLayout), null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => BindableLayout.GetItemTemplate(this);
            set => BindableLayout.SetItemTemplate(this, value);
        }
    }
}
