/*
 * Lists journey stations and opens a web page showing tickets for the selected station. On first
 * navigation the view model loads the station list from the common data service and selects the
 * first entry, which also sets the current station. The view command builds a URL from the current
 * station code plus the configured train code and departure date, exposes it through Url, and
 * opens it with the system launcher. The search and view commands share one stored task, so a tap
 * is ignored until the previous navigation or launch has completed. Showing the station picker is
 * requested through MessagingCenter instead of bound state.
 */
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Config;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class VeConTauGaPageViewModel : ChildBaseViewModel
    {
        private ICommonDataService _commonDataService;
        private Task _task;
        private ObservableCollection<HanhTrinh> _dsHanhTrinh;
        private string _url;
       
        public VeConTauGaPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ICommonDataService commonDataService) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            // -1 means nothing is selected, and the setter then leaves the current station
            // unchanged.
            _selectedGaIndex = -1;
            // An empty station with no code makes the view command do nothing until a real station
            // is selected.
            _gaHienTai = new HanhTrinh();
            XemVeConTauGaCommand = new DelegateCommand(OnXemVeConTauGaCommandExecuted);
            ShowListHanhTrinhCommand = new DelegateCommand(OnShowListHanhTrinhCommandExecuted);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only a fresh navigation reloads the list, so navigating back keeps the earlier list
            // and selection.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _dsHanhTrinh = new ObservableCollection<HanhTrinh>(_commonDataService.getListHanhTrinh());
                if (_dsHanhTrinh.Count() > 0)
                {
                    // The setter also takes the first station as the current one.
                    SelectedGaIndex = 0;
                }
                    

                // The list field and the index setter raise no notification themselves, so
                // bindings are told here by hand.
                RaisePropertyChanged("DSHanhTrinh");
                RaisePropertyChanged("SelectedGaIndex");
            }            
        }

        public override void Destroy()
        {

        }

        private HanhTrinh _gaHienTai { get; set; }
        private int _selectedGaIndex { get; set; }
        /// <summary>
        /// Any non-negative value must be a valid index into DSHanhTrinh or the lookup throws; for
        /// example, 0 picks the first station.
        /// </summary>
        public int SelectedGaIndex
        {
            get => _selectedGaIndex;
            set
            {
                _selectedGaIndex = value;
                if (value > -1)
                {
                    _gaHienTai = _dsHanhTrinh[_selectedGaIndex];
                }
            }
        }

        public ObservableCollection<HanhTrinh> DSHanhTrinh
        {
            get => _dsHanhTrinh;
            set => SetProperty(ref _dsHanhTrinh, value);
        }

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public DelegateCommand TraTimVeCommand { get; }
        public void OnTraTimVeCommandExecuted()
        {
            // Checking the shared task stops repeated taps from starting a second navigation while
            // one is still running.
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.NavigateAsync("timve");
            }
        }

        public DelegateCommand XemVeConTauGaCommand { get; }
        public void OnXemVeConTauGaCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (_gaHienTai != null && _gaHienTai.MaGa != null)
                {
                    // The query carries ga, mactau and ngayxp, with the date written as a
                    // four-digit year, then month and day.
                    _url = Configuration.Pro_VeCon_url + "?" + "ga="
                     + _gaHienTai.MaGa + "&mactau=" + _commonDataService.GetConfigData().MacTau + "&ngayxp=" + _commonDataService.GetConfigData().NgayXP.ToString("yyyy-MM-dd");
                    RaisePropertyChanged("Url");
                    // Storing the launch task makes this command share the same busy check as the
                    // search command.
                    _task = Launcher.OpenAsync(_url);
                }
            }
        }

        public DelegateCommand ShowListHanhTrinhCommand { get; }
        public void OnShowListHanhTrinhCommandExecuted()
        {
            // Only the message name matters to the receiver, since the payload sent is null.
            MessagingCenter.Send<VeConTauGaPageViewModel, string>(this, "HienThiPickerHanhTrinh", null);
        }
    }
}
