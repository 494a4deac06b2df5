/*
 * Lets the user pick a destination station by typing part of its name, from a list passed in by
 * the previous page. OnNavigatedTo stores the caller's station list in _dsGaXuongBak and the
 * starting Ga text. Each text change builds the displayed DSGaXuong from that stored list again.
 * Selecting an item sends it back to the previous page under "gaxuong".
 */
using AppSoatVe.Common.Dto;
using Infra.Common.DTO;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class SoatHanhLyTimGaXuongPageViewModel : Infra.Common.ViewModels.ChildBaseViewModel
    {
        private AppSoatVe.SoatVe.Services.ISoatVeService _soatVeService;
       
        /// <summary>
        /// Pending back navigation. A new one starts only when this is null or completed, so
        /// repeated taps do not stack several GoBackAsync calls.
        /// </summary>
        private System.Threading.Tasks.Task _task;
        private bool _isCheckHanhLy;
        /// <summary>
        /// The full station list from the caller. Filtering never changes it, so every search
        /// starts from the complete set again.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<AppSoatVe.Common.Dto.ListGaXuongByTauMobileItem> _dsGaXuongBak;
        /// <summary>
        /// The filtered subset bound to the view. It is replaced on each search, or emptied when
        /// the search text is empty.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<AppSoatVe.Common.Dto.ListGaXuongByTauMobileItem> _dsGaXuong;
        private string _ga;
        public SoatHanhLyTimGaXuongPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, AppSoatVe.SoatVe.Services.ISoatVeService soatVeService)
              : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _soatVeService = soatVeService;
            _gaXuong = new AppSoatVe.Common.Dto.ListGaXuongByTauMobileItem();
            _dsGaXuongBak = new ObservableCollection<ListGaXuongByTauMobileItem>();
            _dsGaXuong = new ObservableCollection<ListGaXuongByTauMobileItem>();
            TextChangedGaCommand = new DelegateCommand<string>(OnTextChangedGaCommandExecuted);
            SelectItemCommand = new DelegateCommand<ListGaXuongByTauMobileItem>(OnSelectItemCommandExecuted);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                this._ga = parameters.GetValue<string>(key: "thongtinga");
                this._isCheckHanhLy = parameters.GetValue<bool>("ischeckhanhly");
                var data = parameters.GetValue<ObservableCollection<ListGaXuongByTauMobileItem>>(key: "dsgaxuong");
                if (data != null)
                {
                    // The items are copied into a new collection, so adding to or removing from
                    // this list does not change the caller's collection.
                    _dsGaXuongBak = new ObservableCollection<ListGaXuongByTauMobileItem>(data);
                }
                // _ga is written directly, bypassing SetProperty, so the view is told about the
                // new Ga value here.
                RaisePropertyChanged("Ga");
            }

        }

        public override void Destroy()
        {
        }

        /// <summary>
        /// The station the user chose. It is passed back to the previous page as the "gaxuong"
        /// parameter.
        /// </summary>
        public AppSoatVe.Common.Dto.ListGaXuongByTauMobileItem _gaXuong { get; set; }
        public ObservableCollection<ListGaXuongByTauMobileItem> DSGaXuong
        {
            get { return _dsGaXuong; }
            set => SetProperty(backingStore: ref _dsGaXuong, value);
        }
        public string Ga
        {
            get { return _ga; }
            set => SetProperty(backingStore: ref _ga, value);
        }

        public DelegateCommand<ListGaXuongByTauMobileItem> SelectItemCommand { get; }

        public void OnSelectItemCommandExecuted(ListGaXuongByTauMobileItem item)
        {
            if(item != null)
            {
                _gaXuong = item;
                if (_task == null || (_task != null && _task.IsCompleted))
                {
                    NavigationParameters para = new NavigationParameters();
                    para.Add("gaxuong", _gaXuong);
                    _task = _navigationService.GoBackAsync(para);
                }
            }
        }

        public DelegateCommand<string> TextChangedGaCommand { get; }
        public void OnTextChangedGaCommandExecuted(string key)
        {
            // The filter term is the bound Ga text in _ga. Matching is a case-insensitive
            // substring test on TenGa or KeyWord, done by uppercasing both sides. For example,
            // "vinh" matches TenGa "Vinh" because both become "VINH". The "Tất cả ga" entry passes
            // every filter.
            if(!string.IsNullOrEmpty(_ga) && _dsGaXuongBak != null)
            {
                _dsGaXuong = new ObservableCollection<ListGaXuongByTauMobileItem>(_dsGaXuongBak.Where(x => x.TenGa == "Tất cả ga" || x.TenGa.ToUpper().Contains(_ga.ToUpper()) || x.KeyWord.ToUpper().Contains(_ga.ToUpper())));
            } 
            else
            {
                // An empty term gives an empty list rather than the full one.
                _dsGaXuong.Clear();
            }
            // Needed because _dsGaXuong is assigned directly rather than through the DSGaXuong
            // setter.
            RaisePropertyChanged("DSGaXuong");
        }
    }
}
