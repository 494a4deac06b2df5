/*
 * Builds a horizontal row of two buttons whose text and command come from four bindable properties
 * of the bar itself. A page binds to the bar's properties, and the bar passes the values on to its
 * buttons.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Infra.Common.Views
{
    /// <summary>
    /// Bar with a cancel button and a submit button.
    /// </summary>
    public class SubmitBar : ContentView
    {
        public static readonly BindableProperty CancelTextLabelProperty = BindableProperty.Create(nameof(CancelTextLabel), typeof(string), typeof(SubmitBar));
        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(SubmitBar));
        public static readonly BindableProperty SubmitTextLabelProperty = BindableProperty.Create(nameof(SubmitTextLabel), typeof(string), typeof(SubmitBar));
        public static readonly BindableProperty SubmitCommandProperty = BindableProperty.Create(nameof(SubmitCommand), typeof(ICommand), typeof(SubmitBar));

        public string CancelTextLabel { get => (string)GetValue(CancelTextLabelProperty); set => SetValue(CancelTextLabelProperty, value); }
        public ICommand CancelCommand { get => (ICommand)GetValue(CancelCommandProperty); set => SetValue(CancelCommandProperty, value); }
        public string SubmitTextLabel { get => (string)GetValue(SubmitTextLabelProperty); set => SetValue(SubmitTextLabelProperty, value); }
        public ICommand SubmitCommand { get => (ICommand)GetValue(SubmitCommandProperty); set => SetValue(SubmitCommandProperty, value); }

        public SubmitBar()
        {
            var cancel = new Button();
            // The bar itself is the binding source, not its BindingContext. The buttons therefore
            // follow the bar's own properties even when the bar inherits a view model, and the
            // page's bindings to those properties resolve against that view model.
            cancel.SetBinding(Button.TextProperty, new Binding(nameof(CancelTextLabel), source: this));
            cancel.SetBinding(Button.CommandProperty, new Binding(nameof(CancelCommand), source: this));
            var submit = new Button();
            submit.SetBinding(Button.TextProperty, new Binding(nameof(SubmitTextLabel), source: this));
            submit.SetBinding(Button.CommandProperty, new Binding(nameof(SubmitCommand), source: this));
            // Cancel is added before submit; no spacing or sizing is set here.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancel, submit } };
        }
    }
}
