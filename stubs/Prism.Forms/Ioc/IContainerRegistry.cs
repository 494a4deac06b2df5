// Stand-in for Prism (Prism.Ioc), written for this app from its callers.
using System;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry Register<T>();
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry RegisterSingleton<T>();
        IContainerRegistry RegisterInstance<T>(T instance);
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider containerProvider) => (T)containerProvider.Resolve(typeof(T));

        /// <summary>Registers the page for navigation under name (default: its class name).</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
            => PageRegistry.Pages[name ?? typeof(TView).Name] = typeof(TView);

        /// <summary>
        /// Unlike Prism, neither overload registers anything in the container; the types only land
        /// in static tables read by navigation and ViewModelLocator.
        /// </summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
        {
            containerRegistry.RegisterForNavigation<TView>(name);
            PageRegistry.ViewModels[typeof(TView)] = typeof(TViewModel);
        }
    }
}
