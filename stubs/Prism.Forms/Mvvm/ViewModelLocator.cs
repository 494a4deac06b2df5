// Stand-in for Prism (Prism.Mvvm.ViewModelLocator), written for this app from its callers.
using System;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        /// <summary>Creates the view model for a view; PrismApplication points it at its container.</summary>
        internal static Func<object, Type, object> Factory = (view, type) => Activator.CreateInstance(type);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);
        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true) return;
            Type viewType = bindable.GetType();
            // A registered view model, else Views.X -> ViewModels.XViewModel in the view's assembly; none: nothing.
            if (!PageRegistry.ViewModels.TryGetValue(viewType, out Type vmType))
                vmType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (vmType != null) bindable.BindingContext = Factory(bindable, vmType);
        }
    }
}
