// Stand-in for Prism (Prism.Navigation.PageNavigationService), written for this app from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>Pages registered for navigation by name, and the view models registered for views.</summary>
    internal static class PageRegistry
    {
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();
        internal static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();
    }

    internal class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Navigation from one page (null: from the page on screen). "/A/B" replaces the main page; a
    /// FlyoutPage takes what follows as its Detail, a NavigationPage pushes it. A relative name is pushed
    /// on the caller's NavigationPage, becomes the Detail when the caller is a FlyoutPage, else is modal.
    /// </summary>
    internal class PageNavigationService : INavigationService
    {
        private readonly IContainerProvider _container;
        internal Page Page { get; }

        internal PageNavigationService(IContainerProvider container, Page page)
        {
            _container = container;
            Page = page;
        }

        private static Application App => Application.Current;
        internal Page Current => Page ?? Leaf(TopModal() ?? App.MainPage);

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                string[] segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                // Each segment must be a registered name as it stands, so Prism's query parameters
                // such as "A?id=1" and its "../" back segments make navigation fail here.
                string unknown = segments.FirstOrDefault(s => !PageRegistry.Pages.ContainsKey(s));
                if (segments.Length == 0 || unknown != null)
                    throw new KeyNotFoundException($"No page is registered for navigation as '{unknown ?? name}'");
                var p = Copy(parameters, NavigationMode.New);
                Page from = Current;
                var created = new List<Page>();
                Page page = await Build(segments, 0, created);
                List<object> leaving = new List<object>();
                if (name.StartsWith("/"))
                {
                    leaving = Tree(new[] { App.MainPage }.Concat(App.NavigationProxy.ModalStack).ToArray());
                    while (App.NavigationProxy.ModalStack.Count > 0) await App.NavigationProxy.PopModalAsync(false);
                    App.MainPage = page;
                }
                else if (from is FlyoutPage flyout)
                {
                    leaving = Tree(flyout.Detail);
                    flyout.Detail = page;
                    flyout.IsPresented = false;
                }
                else if (!(page is NavigationPage) && Ancestor<NavigationPage>(from) is NavigationPage nav)
                    await nav.PushAsync(page);
                else
                    await App.NavigationProxy.PushModalAsync(page);
                Notify(from, o => (o as INavigationAware)?.OnNavigatedFrom(p));
                foreach (Page c in created) Notify(c, o => (o as INavigationAware)?.OnNavigatedTo(p));
                foreach (object o in leaving) (o as IDestructible)?.Destroy();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        public Task<INavigationResult> GoBackAsync() => GoBack(null, null, true);
        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBack(parameters, null, true);

        /// <summary>
        /// Pops the caller's NavigationPage or the modal stack, as the page really sits. Asked for modal,
        /// a page that is not modal but pushed on a NavigationPage is popped from it (Prism would fail).
        /// </summary>
        internal async Task<INavigationResult> GoBack(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                Page page = Current;
                var p = Copy(parameters, NavigationMode.Back);
                var nav = page.Parent as NavigationPage;
                bool inStack = nav != null && nav.CurrentPage == page && nav.Navigation.NavigationStack.Count > 1;
                Page top = TopModal();
                bool isModal = top != null && Root(page) == top && useModalNavigation != false;
                bool modal = useModalNavigation == true ? isModal : isModal && !inStack;
                if (!modal && !inStack) throw new InvalidOperationException("There is no page to go back to");
                List<object> leaving = Tree(modal ? top : page);
                object fromViewModel = ViewModelOf(page);
                if (modal) await App.NavigationProxy.PopModalAsync(animated);
                else
                {
                    _popping = true;
                    try { await nav.PopAsync(animated); }
                    finally { _popping = false; }
                }
                foreach (object o in new[] { page, fromViewModel }) (o as INavigationAware)?.OnNavigatedFrom(p);
                Notify(modal ? Leaf(TopModal() ?? App.MainPage) : Leaf(nav.CurrentPage), o => (o as INavigationAware)?.OnNavigatedTo(p));
                foreach (object o in leaving) (o as IDestructible)?.Destroy();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        private async Task<Page> Build(string[] segments, int i, List<Page> created)
        {
            Page page = Create(segments[i], created);
            if (i + 1 < segments.Length)
            {
                if (page is FlyoutPage flyout) flyout.Detail = await Build(segments, i + 1, created);
                else if (page is NavigationPage nav)
                    for (int j = i + 1; j < segments.Length; j++) await nav.PushAsync(Create(segments[j], created), false);
                else throw new NotSupportedException($"'{segments[i]}' cannot hold '{segments[i + 1]}'");
            }
            return page;
        }

        private Page Create(string name, List<Page> created)
        {
            Type type = PageRegistry.Pages[name];
            // The container would pick the longest constructor (NavigationPage(Page root)): a parameterless one comes first.
            var page = (Page)(type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : _container.Resolve(type));
            if (ViewModelLocator.GetAutowireViewModel(page) == null) ViewModelLocator.SetAutowireViewModel(page, true);
            if (page is NavigationPage navigationPage) navigationPage.Popped += (s, e) => SystemGoBack(navigationPage, e.Page);
            created.Add(page);
            return page;
        }

        private static bool _popping;

        /// <summary>A page popped by the device's Back (not by GoBackAsync): as Prism does, it is left, the page
        /// below is navigated to with mode Back, and the popped page is destroyed.</summary>
        private static void SystemGoBack(NavigationPage nav, Page popped)
        {
            if (_popping) return;
            var p = Copy(null, NavigationMode.Back);
            List<object> leaving = Tree(popped);
            Notify(popped, o => (o as INavigationAware)?.OnNavigatedFrom(p));
            Notify(Leaf(nav.CurrentPage), o => (o as INavigationAware)?.OnNavigatedTo(p));
            foreach (object o in leaving) (o as IDestructible)?.Destroy();
        }

        internal static INavigationParameters Copy(INavigationParameters parameters, NavigationMode mode)
        {
            var copy = new NavigationParameters();
            foreach (var e in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
                if (e.Key != KnownInternalParameters.NavigationMode) copy.Add(e.Key, e.Value);
            copy.Add(KnownInternalParameters.NavigationMode, mode);
            return copy;
        }

        private static Page TopModal() => App.NavigationProxy.ModalStack.LastOrDefault();

        /// <summary>The page shown inside a container page.</summary>
        internal static Page Leaf(Page page)
        {
            Page inner = page is NavigationPage n ? n.CurrentPage
                : page is FlyoutPage f ? f.Detail
                : page is TabbedPage t ? t.CurrentPage : null;
            return inner == null ? page : Leaf(inner);
        }

        internal static T Ancestor<T>(Element element) where T : Element
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is T found) return found;
            return null;
        }

        private static Page Root(Page page)
        {
            while (page.Parent is Page parent) page = parent;
            return page;
        }

        /// <summary>A page's own view model: its BindingContext unless inherited from its parent.</summary>
        private static object ViewModelOf(Page page)
            => page.BindingContext is object bc && !(page.Parent is BindableObject parent && ReferenceEquals(parent.BindingContext, bc)) ? bc : null;

        internal static void Notify(Page page, Action<object> action)
        {
            if (page == null) return;
            action(page);
            if (ViewModelOf(page) is object vm) action(vm);
        }

        /// <summary>Every page of the trees and its own view model, children first.</summary>
        private static List<object> Tree(params Page[] roots)
        {
            var all = new List<object>();
            void Walk(Page page)
            {
                if (page == null) return;
                IEnumerable<Page> children = page is NavigationPage n ? n.Navigation.NavigationStack
                    : page is FlyoutPage f ? new[] { f.Flyout, f.Detail }
                    : page is TabbedPage t ? t.Children : Enumerable.Empty<Page>();
                foreach (Page child in children.ToList()) Walk(child);
                foreach (object o in new[] { page, ViewModelOf(page) })
                    if (o != null && !all.Contains(o)) all.Add(o);
            }
            foreach (Page root in roots) Walk(root);
            return all;
        }
    }
}
