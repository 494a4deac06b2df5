/*
 * Runs a ticket search screen. The search command passes the typed keyword to the common service,
 * and the result comes back later through FinishTimKiemVeEvent instead of from the call itself.
 * The handler either fills Data with the tickets found, clears the list and shows a not-found
 * description, or shows an alert on an ERROR code. Choosing a ticket opens the detail page with
 * that ticket as a parameter. The event subscription made in the constructor lasts until Destroy
 * removes it.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Events;

namespace AppSoatVe.Common.ViewModels
{
    public class TimVeViewModel : BaseViewModel
    {
        private ICommonService _commonService;
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ObservableCollection<DMTicket> _data;
        private string _moTa;
        private string _keyTimKiem;
        private bool _isShowMoTa;

        public TimVeViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ICommonService commonService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonService = commonService;
            TimKiemVeCommand = new DelegateCommand(OnTimKiemVeCommandExecuted);
            SelectedItemCommand = new DelegateCommand<DMTicket>(OnSelectedItemCommandExecuted);
            GoBackCommand = new DelegateCommand(OnGoBackCommandExecuted);
            _data = new ObservableCollection<DMTicket>();
            _isShowMoTa = true;
            // This text shows until a search returns tickets. IsShowMoTa starts true, so the page
            // is not blank before the first search.
            _moTa = "Tìm thông tin vé qua mã vé, mã đặt chỗ hoặc giấy tờ tùy thân";
            // ThreadOption.UIThread runs the handler on the UI thread. It can then replace bound
            // collections and raise property changes even when the service publishes from a
            // background thread.
            _eventAggregator.GetEvent<FinishTimKiemVeEvent>().Subscribe(this.onFinishTimKiemVeEvent, ThreadOption.UIThread);
        }
        public override void Destroy()
        {
            // This pairs with the constructor's Subscribe. Without it, a destroyed view model that
            // has not yet been collected would still react to search results.
            _eventAggregator.GetEvent<FinishTimKiemVeEvent>().Unsubscribe(this.onFinishTimKiemVeEvent);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
        #region Property
        public ObservableCollection<DMTicket> Data { get { return _data; } set { SetProperty(ref _data, value); } }
        public string MoTa
        {
            get { return _moTa; }
            set { SetProperty(ref _moTa, value); }
        }
        public string KeyTimKiem
        {
            get { return _keyTimKiem; }
            set { SetProperty(ref _keyTimKiem, value); }
        }
        public bool IsShowMoTa
        {
            get { return _isShowMoTa; }
            set { SetProperty(ref _isShowMoTa, value); }
        }

        #endregion
        #region Command
        public DelegateCommand TimKiemVeCommand { get; }
        public void OnTimKiemVeCommandExecuted()
        {
            // The returned task is not awaited; the tickets arrive through onFinishTimKiemVeEvent.
            // A null or empty keyword is passed on unchanged.
            _commonService.TraTimTicketsAsync(new SearchTicketsInput { Keyword = _keyTimKiem });
        }
        public DelegateCommand<DMTicket> SelectedItemCommand { get; }
        public void OnSelectedItemCommandExecuted(DMTicket item)
        {
            NavigationParameters _params = new NavigationParameters();
            // The ticket is passed under the key "ve", so any page that reads it must use the same
            // key.
            _params.Add("ve", item);
            _navigationService.NavigateAsync("chitietve", _params);
        }
        public DelegateCommand GoBackCommand { get; }
        public void OnGoBackCommandExecuted()
        {
            _navigationService.GoBackAsync();
        }
        #endregion

        #region Event
        private async void onFinishTimKiemVeEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                // With the as-cast, a null Data or one that is not a sequence of DMTicket makes ds
                // null. That case takes the not-found branch, the same as an empty list.
                var ds = msg.Data as IEnumerable<DMTicket>;
                if (ds != null && ds.Count() > 0)
                {
                    // The new collection goes into the backing field, so no notification fires
                    // until the explicit raises below. GetIconDoiTuong is called once per ticket
                    // before the page is told.
                    _data = new ObservableCollection<DMTicket>(ds);
                    foreach (var item in _data)
                    {
                        _commonService.GetIconDoiTuong(item);
                    }
                    _moTa = null;
                    _isShowMoTa = false;
                    this.RaisePropertyChanged(nameof(IsShowMoTa));
                    this.RaisePropertyChanged(nameof(Data));
                }
                else
                {
                    // Clear empties the current collection in place rather than replacing it, so a
                    // list bound to it updates at once.
                    _data.Clear();
                    _moTa = "Không tìm thấy kết quả nào";
                    _isShowMoTa = true;
                    this.RaisePropertyChanged(nameof(IsShowMoTa));
                    this.RaisePropertyChanged(nameof(MoTa));
                    this.RaisePropertyChanged(nameof(Data));                 
                }
            }
            else if (!string.IsNullOrEmpty(msg.Message))
            {
                // On an ERROR code, the list and description stay as they were. The alert shows
                // only when the message has text; otherwise the failure passes without any
                // feedback.
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }
        #endregion
    }
}
