/*
 * Extends the base view model with a connection status bar driven by AppEvent messages, a tab
 * badge and tab messaging. The constructor subscribes onAppEvent on the UI thread, and Destroy
 * unsubscribes it. onAppEvent sends failure codes to handlers that color, word and show the bar
 * and store the message for the ShowErrorDetail dialog. After a failure, success codes pick a
 * recovery handler from LastAction. The status and badge properties are plain auto-properties, so
 * each handler raises their change notifications itself.
 */
using Infra.Common.Api;
using Infra.Common.Events;
using Infra.Common.Services;
using Infra.Common.Views;
using Plugin.Badge.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Infra.Common.ViewModels
{
    public class ChildBaseViewModel : BaseViewModel, IDestructible
    {
        public IEventAggregator _eventAggregator;
        public IPageDialogService _pageDialogService;
        /// <summary>
        /// Static, so one value is shared by every instance of every derived view model.
        /// </summary>
        protected static bool HasInitialized { get; set; } = false;

        public TabStatusValues TabStatus { get; set; }

        /// <summary>
        /// A delegate property rather than an event, so any assignment replaces the earlier
        /// handlers.
        /// </summary>
        public EventHandler<TabActionValues> TabChangedEvent { get; set; }


        public string StatusBarColor { get; set; }
        public bool IsShowStatusBar { get; set; }
        public string StatusBarText { get; set; }

        public string StatusBarTextColor { get; set; }

        /// <summary>
        /// Codes not listed in the switch change nothing except LastAction, which is overwritten at
        /// the end.
        /// </summary>
        private void onAppEvent(AppEventData appEvent) {
            switch (appEvent.Action)
            {
                case (int)ResponseErrorType.ConnectionDown:
                    onNetworkDownEvent(appEvent.Message);
                    break;

                case (int)ResponseErrorType.ServerError:
                    onServerDownEvent(appEvent.Message);
                    break;

                case (int)ResponseErrorType.Undefine:
                case (int)ResponseErrorType.RenewToken:
                    onSystemErrorEvent(appEvent.Message);
                    break;

                // HTTP 200 and 400 count as contact with the server, just like NoMoreError. For
                // example, ServerError followed by 200 runs onServerUpEvent. A further 200 then
                // finds LastAction at 200, which matches neither failure code, so it just hides
                // the bar again.
                case 200:
                case 400:
                case (int)ResponseErrorType.NoMoreError:
                    if (LastAction != (int)ResponseErrorType.NoMoreError)
                    {
                        if (LastAction == (int)ResponseErrorType.ConnectionDown)
                        {
                            onNetworkUpEvent("Đã có kết nối mạng");
                        } 
                        else if (LastAction == (int)ResponseErrorType.ServerError)
                        {
                            onServerUpEvent("Đã kết nối máy chủ thành công");
                        }
                        else
                        {
                            IsShowStatusBar = false;
                            RaisePropertyChanged(nameof(IsShowStatusBar));
                        }
                    }
                break;
            }


            LastAction = appEvent.Action;
        }

        private void onSystemErrorEvent(string msg)
        {
            // Kept for the ShowErrorDetail dialog. Recovery handlers never clear it.
            DetailErrorMsg = msg;

            // Uses the named color "red", where the other handlers use hex strings.
            StatusBarColor = "red";
            StatusBarTextColor = "#ffffff";
            StatusBarText = "Lỗi hệ thống";
            IsShowStatusBar = true;

            RaisePropertyChanged(nameof(StatusBarColor));
            RaisePropertyChanged(nameof(StatusBarText));
            RaisePropertyChanged(nameof(StatusBarTextColor));
            RaisePropertyChanged(nameof(IsShowStatusBar));
        }

        private void onNetworkDownEvent(string msg)
        {
            DetailErrorMsg = msg;

            StatusBarColor = "#d00513";
            StatusBarTextColor = "#ffffff";
            StatusBarText = "Thiết bị không có kết nối Internet";
            IsShowStatusBar = true;

            RaisePropertyChanged(nameof(StatusBarColor));
            RaisePropertyChanged(nameof(StatusBarText));
            RaisePropertyChanged(nameof(StatusBarTextColor));
            RaisePropertyChanged(nameof(IsShowStatusBar));
        }

        /// <summary>
        /// IsShowStatusBar becomes false at once but is announced only after 5 seconds, so the bar
        /// keeps showing the recovery text until then. If a failure event sets it true during the
        /// wait, the late notification publishes true and the bar stays.
        /// </summary>
        private async void onNetworkUpEvent(string msg)
        {
            StatusBarColor = "#06f3fc";
            StatusBarText = msg;
            StatusBarTextColor = "#000000";

            RaisePropertyChanged(nameof(StatusBarColor));
            RaisePropertyChanged(nameof(StatusBarText));
            RaisePropertyChanged(nameof(StatusBarTextColor));
            IsShowStatusBar = false;
            await Task.Delay(5000);
            RaisePropertyChanged(nameof(IsShowStatusBar));
        }

        /// <summary>
        /// Colors change on every call, but the text depends on how long failures last. If the bar
        /// was hidden, status_counter restarts at 0 and the first message shows. While the bar is
        /// shown, counts 1–9 keep the first message, 10–19 show the second and 20 or more show the
        /// third.
        /// </summary>
        private void onServerDownEvent(string msg)
        {
            DetailErrorMsg = msg;

            StatusBarColor = "#767474";
            StatusBarTextColor = "#ffffff";

            RaisePropertyChanged(nameof(StatusBarColor));
            RaisePropertyChanged(nameof(StatusBarTextColor));

            if (!IsShowStatusBar)
            {
                status_counter = 0;
                StatusBarText = "Không kết nối được với máy chủ";
                IsShowStatusBar = true;

                RaisePropertyChanged(nameof(StatusBarText));
                RaisePropertyChanged(nameof(IsShowStatusBar));
            }
            else
            {
                if (status_counter<10)
                {
                    StatusBarText = "Không kết nối được với máy chủ";
                }
                else if (status_counter < 20)
                {
                    StatusBarText = "Kết nối với máy chủ bị gián đoạn";
                }
                else
                {
                    StatusBarText = "Đang cố gắng kết nối với máy chủ";
                }

                RaisePropertyChanged(nameof(StatusBarText));
            }
            // Capped at 100 because only the thresholds 10 and 20 matter, which keeps the counter
            // from growing without bound.
            if (status_counter < 100) status_counter++;
        }

        private async void onServerUpEvent(string msg)
        {
            StatusBarColor = "#06f3fc";
            StatusBarText = msg;
            StatusBarTextColor = "#000000";

            RaisePropertyChanged(nameof(StatusBarColor));
            RaisePropertyChanged(nameof(StatusBarText));
            RaisePropertyChanged(nameof(StatusBarTextColor));
            // Same delayed hiding as onNetworkUpEvent: the bar shows this message for 5 seconds.
            IsShowStatusBar = false;
            await Task.Delay(5000);
            RaisePropertyChanged(nameof(IsShowStatusBar));
        }

        /// <summary>
        /// Stores the action code of the previous AppEvent, starting at 0. It decides which
        /// recovery handler a success code runs.
        /// </summary>
        private int LastAction;
        private int status_counter;

        public DelegateCommand ShowErrorDetail { get; private set; }
        private async void OnShowErrorCommandExecuted()
        {
            // DetailErrorMsg is the message last stored by a failure handler. It may be null
            // before any failure has occurred.
            await _pageDialogService.DisplayAlertAsync("Thông tin lỗi", "Đã có lỗi xảy ra. Vui lòng liên hệ với trung tâm hỗ trợ để khắc phục\n" + DetailErrorMsg, "Đóng thông báo");
        }
        private string DetailErrorMsg;

        public ChildBaseViewModel(INavigationService navigationService,
                                  IEventAggregator eventAggregator, 
                                  IPageDialogService pageDialogService
                                  ) 
               :base(navigationService)
        {
            StatusBarColor = "#68f8df";
            StatusBarText = "";
            StatusBarTextColor = "#000000";
            IsShowStatusBar = false;

            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            ShowErrorDetail = new DelegateCommand(OnShowErrorCommandExecuted);
            // Delivered on the UI thread because the handlers set bound properties. Destroy
            // removes this subscription.
            _eventAggregator.GetEvent<AppEvent>().Subscribe(onAppEvent, ThreadOption.UIThread);
        }


        public override void Destroy()
        {
            _eventAggregator.GetEvent<AppEvent>().Unsubscribe(onAppEvent);
            base.Destroy();
        }

        private int? _BadgeCounter;
        /// <summary>
        /// Null clears the badge. Values below BadgeThreshold show as is (3 → "3"). Anything else
        /// shows "5+" (5 → "5+", 12 → "5+"), and that label stays "5+" whatever the threshold is.
        /// </summary>
        public int? BadgeCounter {
            get => _BadgeCounter;
            set
            {
                _BadgeCounter = value;
                if (!_BadgeCounter.HasValue) BadgeText = null;
                else BadgeText = _BadgeCounter < BadgeThreshold ? _BadgeCounter.ToString() : "5+";
                // BadgeText is a plain property, so this setter raises its notification, including
                // when it is cleared to null.
                RaisePropertyChanged(nameof(BadgeText));
            }
        }
        public string BadgeText { get; set; }
        /// <summary>
        /// A public field: changing it does not recompute BadgeText until BadgeCounter is set
        /// again.
        /// </summary>
        public int BadgeThreshold = 5;

        public BadgePosition BadgePosition { get; set; }
        public Thickness BadgeMargin { get; set; }
        public Font BadgeFont { get; set; }
        public Color BadgeTextColor { get; set; }
        public Color BadgeColor { get; set; }

        public void OpenTabPage(int TabIndex)
        {
            // Sends the tab index under the message key "OpenTabPage" with this view model as
            // sender. Subscribers must use the <object, int> signature to receive it.
            MessagingCenter.Send<object, int>(this, "OpenTabPage", TabIndex);
        }
    }
}
