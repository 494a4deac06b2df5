/*
 * Serves as the base Prism view model, with a busy flag, a title and navigation helpers that never
 * run two navigations at once. Each helper starts a call only when _nav is null or completed;
 * otherwise it drops the request and returns the pending task. Modal results travel through a
 * TaskCompletionSource: the caller adds it under "task", the target page picks it up in
 * OnNavigatedTo and completes it with GoBackModal, and the caller then pops the page.
 * OnNavigatedTo also publishes this page's navigation service to Settings.NavigationService, which
 * the static NavigationModalAsync uses.
 */
using Infra.Common.Helpers;
using Infra.Common.Services;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using Prism.Services;
using System.Threading.Tasks;

namespace Infra.Common.ViewModels
{
    public class BaseViewModel : BindableBase, INavigationAware, IDestructible
    {
        /// <summary>
        /// Holds the last navigation started by a helper here. A null or completed value means a
        /// new navigation may start.
        /// </summary>
        protected Task<INavigationResult> _nav;
        protected INavigationService _navigationService { get; private set; }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            // notifyAlso raises IsNotBusy as well, since that property is computed from IsBusy and
            // has no setter of its own.
            set => SetProperty(ref _isBusy, value, notifyAlso:() => { RaisePropertyChanged(nameof(IsNotBusy)); } );
        }

        public bool IsNotBusy => !IsBusy;

        public BaseViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        private bool _AutoHiddenKeyboard = true;
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        private TaskCompletionSource<object> _task;
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            // Cleared on every arrival so that the next helper call always navigates.
            _nav = null;
            // Holds the TaskCompletionSource a modal caller passed under "task". GoBackModal
            // checks it for null before using it.
            _task = parameters.GetValue<TaskCompletionSource<object>>("task");
            if (_navigationService != null) Settings.NavigationService = _navigationService;
        }

        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
            
        }

        public virtual void Destroy()
        {
            _nav = null;
        }

        /// <summary>
        /// A second call while a navigation is pending is dropped and gets the pending task, so a
        /// double tap pushes only one page.
        /// </summary>
        protected Task NavigateAsync(string name)
        {
            if (_nav==null)
            {
                HideKeyboard();
                _nav = _navigationService.NavigateAsync(name);
            }
            else if (_nav.IsCompleted)
            {
                HideKeyboard();
                _nav = _navigationService.NavigateAsync(name);
            }

            return _nav;
        }

        /// <summary>
        /// Adds a fresh TaskCompletionSource to param, so param must not be null. It waits for the
        /// push, then for the target page to call GoBackModal, then pops the page and returns the
        /// value that page passed.
        /// </summary>
        protected async Task<object> NavigateModalAsync(string name, INavigationParameters param)
        {
            TaskCompletionSource<object> childtask = new TaskCompletionSource<object>();
            param.Add("task", childtask);

            if (_nav == null)
            {
                HideKeyboard();
                _nav = _navigationService.NavigateAsync(name, param);
            }
            else if (_nav.IsCompleted)
            {
                HideKeyboard();
                _nav = _navigationService.NavigateAsync(name, param);
            }

            await _nav;
            object ret = await childtask.Task;
            await _navigationService.GoBackAsync();
            return ret;
        }

        /// <summary>
        /// Passing hidden_keyboard as false leaves the keyboard up; everything else matches the
        /// other helpers.
        /// </summary>
        protected Task NavigateAsync(string name, INavigationParameters param, bool hidden_keyboard=true)
        {
            if (_nav == null)
            {
                if (hidden_keyboard) HideKeyboard();
                _nav = _navigationService.NavigateAsync(name, param);
            }
            else if (_nav.IsCompleted)
            {
                if (hidden_keyboard) HideKeyboard();
                _nav = _navigationService.NavigateAsync(name, param);
            }

            return _nav;
        }

        protected Task GoBackAsync()
        {
            if (_nav == null)
            {
                HideKeyboard();
                // Sends "result" = true to the page below and goes back modally with animation.
                _nav = _navigationService.GoBackAsync(new NavigationParameters { { "result", true } }, true, true);
            }
            else if (_nav.IsCompleted)
            {
                HideKeyboard();
                _nav = _navigationService.GoBackAsync(new NavigationParameters { { "result", true } }, true, true);
            }


            return _nav;

        }

        protected void GoBackModal(object ret)
        {
            // TrySetResult ignores every call after the first. This only ends the caller's wait;
            // the caller's NavigateModalAsync performs the pop.
            if (_task != null) _task.TrySetResult(ret);
        }



        protected Task GoBackAsync(INavigationParameters param,bool useModalNavigation)
        {
            if (_nav == null)
            {
                HideKeyboard();
                _nav = _navigationService.GoBackAsync(param, useModalNavigation, true);
            }
            else if (_nav.IsCompleted)
            {
                HideKeyboard();
                _nav = _navigationService.GoBackAsync(param, useModalNavigation, true);
            }


            return _nav;
        }

        /// <summary>
        /// Tab selection goes through the same single-pending-navigation guard as the other
        /// helpers.
        /// </summary>
        protected Task SelectTabAsync(string name)
        {
            if (_nav == null)
            {
                HideKeyboard();
                _nav = _navigationService.SelectTabAsync(name);
            }
            else if (_nav.IsCompleted)
            {
                HideKeyboard();
                _nav = _navigationService.SelectTabAsync(name);
            }

            return _nav;
        }

        protected Task SelectTabAsync(string name,INavigationParameters param)
        {
            if (_nav == null)
            {
                HideKeyboard();
                _nav = _navigationService.SelectTabAsync(name, param);
            }
            else if (_nav.IsCompleted)
            {
                HideKeyboard();
                _nav = _navigationService.SelectTabAsync(name, param);
            }

            return _nav;
        }
        public bool AutoHiddenKeyboard { get => _AutoHiddenKeyboard; set => _AutoHiddenKeyboard = value; }
        public void HideKeyboard()
        {
            // The flag reads true only while the dismissal runs. Afterwards it is always false,
            // whatever was set before.
            _AutoHiddenKeyboard = true;
            new DependencyService().Get<IForceKeyboardDismissalService>()?.DismissKeyboard();
            _AutoHiddenKeyboard = false;
        }

        public virtual void onChatText_Focus()
        {

        }

        /// <summary>
        /// Because this method is static, it has no _nav guard and uses whichever navigation
        /// service the most recent OnNavigatedTo stored in Settings.
        /// </summary>
        public static async Task<object> NavigationModalAsync(string name, INavigationParameters param,bool hidden_keyboard=true)
        {
            TaskCompletionSource<object> childtask = new TaskCompletionSource<object>();
            param.Add("task", childtask);
            if (hidden_keyboard)
            {
                new DependencyService().Get<IForceKeyboardDismissalService>()?.DismissKeyboard();
            }
            await Settings.NavigationService.NavigateAsync(name, param);
            object ret = await childtask.Task;
            await Settings.NavigationService.GoBackAsync();
            return ret;
        }
    }
}
