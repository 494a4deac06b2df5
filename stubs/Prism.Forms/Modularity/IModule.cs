// Stand-in for Prism (Prism.Modularity), written for this app from its callers.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleCatalog
    {
        IModuleCatalog AddModule(Type moduleType);
    }

    internal class ModuleCatalog : IModuleCatalog
    {
        internal readonly List<Type> Modules = new List<Type>();

        public IModuleCatalog AddModule(Type moduleType)
        {
            Modules.Add(moduleType);
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule => catalog.AddModule(typeof(T));
    }
}
