/*
 * Shows a fixed menu of seven reports and navigates to the one tapped, passing each item's Key to
 * NavigateAsync as the target. A separate command opens the fixed "timve" page. All navigation
 * commands share one _task guard, so taps are ignored while a previous navigation from this page
 * is still running. The menu is built once in the constructor and does not change afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AppSoatVe.BaoCao.Events;
using AppSoatVe.BaoCao.Models;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoPageViewModel : ChildBaseViewModel
    {
        /// <summary>
        /// Holds the last navigation started here; a new one starts only when this is null or
        /// already completed.
        /// </summary>
        private Task _task { get; set; }
        private TaskCompletionSource<bool> FinishLoadingForm = new TaskCompletionSource<bool>();
        public BaoCaoPageViewModel(INavigationService navigationService
            , IPageDialogService pageDialogService
            , IEventAggregator eventAggregator) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;

            this.SelectBaoCaoItemCommand = new DelegateCommand<DMBaoCaoItem>(OnSelectBaoCaoItemCommandExecuted);
            this.TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);

            _dsBaoCao = new ObservableCollection<DMBaoCaoItem>();

            // Items appear in insertion order. Each Key is passed unchanged to NavigateAsync when
            // tapped, so editing a Key changes where that menu entry leads.
            _dsBaoCao.Add(new DMBaoCaoItem
            {
                TieuDe = "Báo cáo đoàn tàu tổng hợp",
                Key = "baocaodoantautonghop"
            });

            _dsBaoCao.Add(new DMBaoCaoItem
            {
                TieuDe = "Báo cáo đoàn tàu theo ga",
                Key = "baocaodoantautheoga"
            });

            _dsBaoCao.Add(new DMBaoCaoItem
            {
                TieuDe = "Báo cáo hành khách lên xuống tàu",
                Key = "baocaohanhkhachlenxuongtau"
            });

            _dsBaoCao.Add(new DMBaoCaoItem
            {
                TieuDe = "Báo cáo suất ăn trên đoàn tàu",
                Key = "baocaosuatantrentau"
            });

            _dsBaoCao.Add(new DMBaoCaoItem
            {
                TieuDe = "Báo cáo doanh thu đoàn tàu theo ga",
                Key = "baocaodoanhthudoantautheoga"
            });

            _dsBaoCao.Add(new DMBaoCaoItem
            {
                TieuDe = "Báo cáo đối tượng hành khách trên tàu",
                Key = "baocaodoituonghanhkhachtrentau"
            });

            _dsBaoCao.Add(new DMBaoCaoItem
            {
                TieuDe = "Báo cáo loại chỗ hành khách trên tàu",
                Key = "baocaonhomchohanhkhachtrentau"
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Nothing to release: this class's constructor subscribes to no event.
        /// </summary>
        public override void Destroy()
        {

        }


        #region Properties

        private ObservableCollection<DMBaoCaoItem> _dsBaoCao;
        public ObservableCollection<DMBaoCaoItem> DSBaoCao
        {
            get => _dsBaoCao;

            set => SetProperty(ref _dsBaoCao, value);
        }

        #endregion

        #region commands

        public DelegateCommand GoBackCommand { get; }
        private void OnBackCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.GoBackAsync();
            }
        }

        public DelegateCommand TraTimVeCommand { get; }
        public void OnTraTimVeCommandExecuted()
        {
            // Shares the same guard as the report list, so a search tap during a report navigation
            // is dropped, not queued.
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.NavigateAsync("timve");
            }
        }

        public DelegateCommand<DMBaoCaoItem> SelectBaoCaoItemCommand { get; }
        public void OnSelectBaoCaoItemCommandExecuted(DMBaoCaoItem item)
        {
            // A null item is ignored before the guard is checked.
            if (item != null)
            {
                if (_task == null || (_task != null && _task.IsCompleted))
                {
                    // Stores the returned task so the guard stays closed until this navigation
                    // finishes.
                    _task = NavigateAsync(item.Key);
                }
            }
        }
        #endregion

        private async void onFinishGetBaoCaoEvent(BackGrndMsg msg)
        {
            // Shows an alert only for an "ERROR" code with non-empty text; any other message is
            // dropped without notice.
            if (msg.Code == "ERROR" && !string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService
                        .DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }
    }
}
