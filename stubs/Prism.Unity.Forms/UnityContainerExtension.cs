// Stand-in for Prism (Prism.Unity.UnityContainerExtension), written for this app from its callers.
using System;
using Prism.Ioc;
using Unity;

namespace Prism.Unity
{
    /// <summary>Prism's registry and provider over a Unity container.</summary>
    internal class UnityContainerExtension : IContainerProvider, IContainerRegistry
    {
        private readonly IUnityContainer _unity;

        public UnityContainerExtension(IUnityContainer unity) => _unity = unity;

        public object Resolve(Type type) => _unity.Resolve(type);

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom => Do(() => _unity.RegisterType<TFrom, TTo>());
        public IContainerRegistry Register<T>() => Do(() => _unity.RegisterType<T>());
        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom => Do(() => _unity.RegisterSingleton<TFrom, TTo>());
        public IContainerRegistry RegisterSingleton<T>() => Do(() => _unity.RegisterSingleton<T>());
        public IContainerRegistry RegisterInstance<T>(T instance) => Do(() => _unity.RegisterInstance(instance));

        private IContainerRegistry Do(Action register)
        {
            register();
            return this;
        }
    }
}
