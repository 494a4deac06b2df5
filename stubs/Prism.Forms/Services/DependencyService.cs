// Stand-in for Prism (Prism.Services.DependencyService), written for this app from its callers.
namespace Prism.Services
{
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }

    /// <summary>Hands on to Xamarin.Forms' DependencyService.</summary>
    public class DependencyService : IDependencyService
    {
        public T Get<T>() where T : class => Xamarin.Forms.DependencyService.Get<T>();
    }
}
