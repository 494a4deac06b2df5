// Stand-in for Prism (Prism.AppModel): the app only imports this namespace.
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}
