// Stand-in for Prism (Prism.IPlatformInitializer), written for this app from its callers.
using Prism.Ioc;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
