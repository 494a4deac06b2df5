/*
 * Page view model that shows a list of ChiTietVeTheoToaXeItem and a description, both read from
 * the "list" and "mota" navigation parameters on arrival. Its back command keeps the pending
 * GoBackAsync task, so taps made while that navigation is still running start nothing new.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Infra.Common.ViewModels;
using AppSoatVe.BaoCao.Models;
using AppSoatVe.Common.Services;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class DanhSachVeTheoToaPageViewModel : BaseViewModel
    {
        public DelegateCommand GoBackCommand { get; }


        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        /// <summary>
        /// Pending back-navigation task, which blocks a second GoBackAsync until it completes.
        /// </summary>
        private Task _task;

        private ObservableCollection<ChiTietVeTheoToaXeItem> _data;
        private string _moTa;

        public DanhSachVeTheoToaPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            ICommonDataService commonDataService
            ) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);

            _data = new ObservableCollection<ChiTietVeTheoToaXeItem>();
            _moTa = "";
        }


        /// <summary>
        /// The existing list, empty from the constructor, is kept when "list" yields null. _moTa
        /// takes whatever GetValue returns for "mota", with no fallback to the empty string.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var tmpData = parameters.GetValue<ObservableCollection<ChiTietVeTheoToaXeItem>>("list");
            if (tmpData != null)
            {
                _data = tmpData;
            }
            _moTa = parameters.GetValue<string>("mota");

            // The fields were set directly, bypassing SetProperty, so both change notifications
            // are raised here for the bindings to refresh.
            RaisePropertyChanged(nameof(MoTa));
            RaisePropertyChanged(nameof(Data));
        }

        public override void Destroy()
        {
        }


        public ObservableCollection<ChiTietVeTheoToaXeItem> Data { get => _data; set => SetProperty(ref _data, value); }
        public string MoTa { get => _moTa; set => SetProperty(ref _moTa, value); }


        private void OnBackCommandExecuted()
        {
            // Navigates back only when no earlier GoBackAsync exists or the last one has
            // completed.
            if (_task == null || (_task != null && _task.IsCompleted))
                _task = _navigationService.GoBackAsync();
        }

    }
}
