// Stand-in for Prism (Prism.Navigation.TabbedPages), written for this app from its callers.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Navigation.TabbedPages
{
    public static class TabbedNavigationExtensions
    {
        /// <summary>Selects the tab (or the NavigationPage tab rooted at the page) registered or named as name.</summary>
        public static Task<INavigationResult> SelectTabAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null)
        {
            try
            {
                var tabbed = PageNavigationService.Ancestor<TabbedPage>((navigationService as PageNavigationService)?.Current)
                    ?? throw new InvalidOperationException("The page is not inside a TabbedPage");
                PageRegistry.Pages.TryGetValue(name, out Type type);
                // Unlike Prism, which looks name up only among registered pages and fails
                // otherwise, a tab whose class name equals name also matches.
                bool Is(Page page) => page != null && (page.GetType() == type || page.GetType().Name == name);
                Page tab = tabbed.Children.FirstOrDefault(c => Is(c) || Is((c as NavigationPage)?.RootPage))
                    ?? throw new ArgumentException($"No tab is '{name}'", nameof(name));
                var p = PageNavigationService.Copy(parameters, NavigationMode.New);
                Page from = PageNavigationService.Leaf(tabbed.CurrentPage);
                tabbed.CurrentPage = tab;
                PageNavigationService.Notify(from, o => (o as INavigationAware)?.OnNavigatedFrom(p));
                PageNavigationService.Notify(PageNavigationService.Leaf(tab), o => (o as INavigationAware)?.OnNavigatedTo(p));
                return Task.FromResult<INavigationResult>(new NavigationResult { Success = true });
            }
            catch (Exception e)
            {
                return Task.FromResult<INavigationResult>(new NavigationResult { Exception = e });
            }
        }
    }
}
