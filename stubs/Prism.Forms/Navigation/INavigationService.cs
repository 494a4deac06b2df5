// Stand-in for Prism (Prism.Navigation interfaces), written for this app from its callers.
using System;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>
    /// Prism's interface also navigates by Uri and takes further options; only names and parameters
    /// are taken here.
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, INavigationParameters parameters, bool? useModalNavigation, bool animated)
            => navigationService is PageNavigationService service
                ? service.GoBack(parameters, useModalNavigation, animated) : navigationService.GoBackAsync(parameters);
    }
}
