// Stand-in for Prism (Prism.Unity.PrismApplication), written for this app from its callers.
using System.Linq;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Unity
{
    /// <summary>
    /// Builds the container, runs the registrations (platform, app, then every module's RegisterTypes),
    /// every module's OnInitialized in catalog order, then OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; }
        protected INavigationService NavigationService { get; set; }

        protected PrismApplication(IPlatformInitializer initializer)
        {
            PageRegistry.Pages.Clear();
            PageRegistry.ViewModels.Clear();
            var unity = new UnityContainer();
            var container = new UnityContainerExtension(unity);
            Container = container;
            unity.RegisterInstance<IContainerProvider>(container);
            unity.RegisterInstance<IContainerRegistry>(container);
            unity.RegisterSingleton<IEventAggregator, EventAggregator>();
            unity.RegisterSingleton<IPageDialogService, PageDialogService>();
            unity.RegisterFactory<INavigationService>(c => new PageNavigationService(container, null));
            // A view model gets a navigation service bound to its page.
            ViewModelLocator.Factory = (view, type)
                => unity.Resolve(type, new DependencyOverride(typeof(INavigationService), new PageNavigationService(container, view as Page)));
            NavigationService = container.Resolve<INavigationService>();

            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            var catalog = new ModuleCatalog();
            ConfigureModuleCatalog(catalog);
            var modules = catalog.Modules.Select(t => (IModule)unity.Resolve(t)).ToList();
            // Every module's RegisterTypes runs before any module's OnInitialized, whereas Prism
            // calls RegisterTypes and then OnInitialized one module at a time, in catalog order.
            foreach (IModule module in modules) module.RegisterTypes(container);
            foreach (IModule module in modules) module.OnInitialized(container);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected abstract void OnInitialized();
    }
}
