/*
 * View model for a page that lists ticket-check requests whose TrangThai is 0. Each time the page
 * is navigated to, LoadData reads the train code and departure date from the shared config in
 * ICommonDataService. For two job titles it also fetches the request list from the server, stores
 * requests not already held locally, and updates the config's Yeucaumoi count. It then rebuilds
 * Items from the locally held requests, sets the empty-list message and publishes
 * UpdateSoYeuCauMoiTextEvent. The two commands navigate to "timve" or "chitietve" and share the
 * _task field, so a new navigation starts only after the previous one has finished.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AppSoatVe.Common.Adapter;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Views;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;


namespace AppSoatVe.SoatVe.ViewModels
{
    public class YeuCauSoatVePageViewModel : ChildBaseViewModel
    {
        readonly ICommonDataService _commonDataService;
        /// <summary>
        /// Last navigation started by either command; a new navigation is started only when this is
        /// null or completed, so repeated taps do not push the same page twice.
        /// </summary>
        Task _task;
        /// <summary>
        /// Set when there are no pending requests, so the view can show DialogMessage instead of
        /// the list.
        /// </summary>
        bool _isShowMoTa;
        ObservableCollection<TicketCheckItem> _Items;
		string _DialogMessage;
		string _IsVisible;
        int _ItemCount;

        public YeuCauSoatVePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, 
                                         ICommonDataService commonDataService)
            : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;

            _isShowMoTa = false;

            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            SelectedItemCommand = new DelegateCommand<TicketCheckItem>(OnSelectedItemCommandExecuted);
        }

        /// <summary>
        /// Data is reloaded on every arrival at the page, including a return from the details page.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            LoadData();
        }

        /// <summary>
        /// Overrides the base teardown with an empty body, so nothing is released here.
        /// </summary>
        public override void Destroy()
        {
        }

        public bool IsShowMoTa
        {
            get => _isShowMoTa;
            set { SetProperty(ref _isShowMoTa, value); }
        }

        public ObservableCollection<TicketCheckItem> Items
        {
            get => _Items;
            set { SetProperty(ref _Items, value); }
        }

        public string DialogMessage
        {
			get => _DialogMessage;
			set { SetProperty(ref _DialogMessage, value); }
        }

		public string IsVisible
		{
			get => _IsVisible;
			set { SetProperty(ref _IsVisible, value); }
		}

        public int ItemCount
        {
            get => _ItemCount;
            set { SetProperty(ref _ItemCount, value); }
        }

        #region TraTimVe
        public DelegateCommand TraTimVeCommand { get; }

        public void OnTraTimVeCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted == true))
            {
                _task = _navigationService.NavigateAsync("timve");
            }
        }
        #endregion

        #region SelectedItemCommand
        public DelegateCommand<TicketCheckItem> SelectedItemCommand { get; }
        public void OnSelectedItemCommandExecuted(TicketCheckItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted == true))
            {
                // Looks up the full ticket by TicketId in the service's ticket list; if no ticket
                // matches, no navigation happens and _task is left unchanged.
                DMTicket ve = _commonDataService.getListTicket().Where(x => x.TicketId == item.TicketId).FirstOrDefault();
                if (ve != null)
                {
                    var navigationParam = new NavigationParameters();
                    // The details page receives the ticket under the key "ve".
                    navigationParam.Add("ve", ve);
                    _task = _navigationService.NavigateAsync("chitietve", navigationParam);
                }
            }
        }
        #endregion

        /// <summary>
        /// Started without being awaited from OnNavigatedTo; exceptions inside the try block are
        /// shown as an alert instead of propagating.
        /// </summary>
        public async void LoadData()
        {
            try
            {
                // Without a train code nothing is fetched or rebuilt, so Items keeps whatever it
                // held before.
                if (string.IsNullOrEmpty(_commonDataService.GetConfigData().MacTau))
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Hãy nhập Mác tàu và ngày xuất phát để xem yêu cầu soát vé", "Đóng thông báo");
                    return;
                }
                // Only these two job titles query the server; for other titles the list is rebuilt
                // from local data alone.
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.SoatVe || _commonDataService.GetConfigData().ChucDanh == ChucDanh.SoatVeCua)
                {
                    // Train code and departure date come from config, Toa is sent empty, and
                    // credentials come from Settings.Current.
                    var updateResult = await DatabaseApiAdapter.GetDSYeuCauSoatVeAsync(new GetTicketCheckInput()
                    {
                        MacTau = _commonDataService.GetConfigData().MacTau,
                        NgayXuatPhat = _commonDataService.GetConfigData().NgayXP,
                        Toa = ""
                    }, Settings.Current.UserName, Settings.Current.AccessToken);

                    // Requests already held locally, which each server item is compared against.
                    var listTicketCheck = _commonDataService.getListTicketCheck();

                    if (updateResult.StatusCode == 0 && updateResult.Data != null && updateResult.Data.YeuCaus != null)
                    {
                        //xu ly count yeu cau moi
                        var countYeuCauMoi = 0;
                        // A server request with no Equals match locally is passed to
                        // UpdateTicketCheckItem and counted only if TrangThai is 0. For example,
                        // if the server returns 3 requests, 2 match local copies and the third has
                        // TrangThai 0, then countYeuCauMoi ends at 1.
                        for (var i = 0; i < updateResult.Data.YeuCaus.Count(); i++)
                        {
                            var equals = false;
                            var yeuCauMoi = updateResult.Data.YeuCaus.ToList()[i];
                            for (var j = 0; j < listTicketCheck.ToList().Count; j++)
                            {
                                var yeuCauCu = listTicketCheck.ToList()[j];

                                if (yeuCauMoi.Equals(yeuCauCu))
                                {
                                    equals = true;
                                    break;
                                }
                            }

                            if (!equals)
                            {
                                _commonDataService.UpdateTicketCheckItem(yeuCauMoi);
                                if (yeuCauMoi.TrangThai == 0)
                                {
                                    ++countYeuCauMoi;
                                }
                            }
                        }

                        // When nothing new was found, Yeucaumoi keeps its previous value unless
                        // the local list was empty, in which case it is reset to 0.
                        if (countYeuCauMoi > 0)
                        {
                            _commonDataService.GetConfigData().Yeucaumoi = countYeuCauMoi; //tinh so yeu cau moi
                        }
                        else if (!listTicketCheck.Any())
                        {
                            _commonDataService.GetConfigData().Yeucaumoi = 0;
                        }
                    }
                    else if (!listTicketCheck.Any())
                    {
                        _commonDataService.GetConfigData().Yeucaumoi = 0;
                    }
                }

                // Rebuilt from the local store rather than the server response, so it also covers
                // titles that skipped the fetch.
                var results = _commonDataService.getListTicketCheck().Where(x => x.TrangThai == 0);
                
                if (results != null && results.Any())
                {
                    Items = new ObservableCollection<TicketCheckItem>(results.ToList());
                    if (Items.Any())
                    {
                        // Overwrites the value set during the fetch with the number of pending
                        // requests shown.
                        _commonDataService.GetConfigData().Yeucaumoi = Items.Count();
                        // The backing fields are written directly, so their change notifications
                        // are raised explicitly after the branches.
                        _DialogMessage = "";
                        _isShowMoTa = false;
                    }
                    else
                    {
                        _DialogMessage = "Hiện không có yêu cầu soát vé nào";
                        _isShowMoTa = true;
                    }
                }
                else
                {
                    Items = new ObservableCollection<TicketCheckItem>();
                    _DialogMessage = "Hiện không có yêu cầu soát vé nào";
                    _isShowMoTa = true;
                }
                RaisePropertyChanged("IsShowMoTa");
                RaisePropertyChanged("DialogMessage");

                // Items is never null at this point, so the fallback of 0 does not apply.
                ItemCount = Items?.Count() ?? 0;
                RaisePropertyChanged("Items");

                // Published after Yeucaumoi has its final value, so subscribers read the updated
                // count.
                _eventAggregator.GetEvent<UpdateSoYeuCauMoiTextEvent>().Publish();
            }
            catch (Exception ex)
            {
                // Shows the exception's own message in the alert.
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", ex.Message, "Đóng thông báo");
            }

        }
    }
}
