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
        IModuleCatalog AddModule<T>() where T : IModule;
    }

    internal class ModuleCatalog : IModuleCatalog
    {
        internal readonly List<Type> Modules = new List<Type>();

        public IModuleCatalog AddModule<T>() where T : IModule
        {
            // Repeats are kept; Prism's catalog rejects a duplicate module.
            Modules.Add(typeof(T));
            return this;
        }
    }
}
