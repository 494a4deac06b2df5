/*
 * Shows the timetable and fare page for the current route. On a new navigation it takes the route
 * stop list from ICommonDataService and builds Url from the first and last station codes plus
 * today's date. TraTimVeCommand opens the timve page.
 */
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Config;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class GioTauGiaVePageViewModel : ChildBaseViewModel
    {
        ICommonDataService _commonDataService;
        Task _task;
        /// <summary>
        /// Only the first and last MaGa of this list are used, to build Url.
        /// </summary>
        ObservableCollection<HanhTrinh> _dsHanhTrinh;
        string _url;
        public GioTauGiaVePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator,
            ICommonDataService commonDataService)
            : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            _dsHanhTrinh = new ObservableCollection<HanhTrinh>();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs only on a forward navigation, so Url is built once per visit with that day's
            // date and is not rebuilt on return.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // The list is stored as the service returns it, and DSHanhTrinh is not raised as
                // changed here.
                _dsHanhTrinh = _commonDataService.getListHanhTrinh();
                // Needs at least two stops; otherwise Url stays null. The first and last MaGa are
                // the route ends, followed by today's date as yyyy-MM-dd, giving base + "A/B/" +
                // date.
                if (_dsHanhTrinh.Count >= 2)
                {
                    _url = Configuration.Pro_GioTauGiaVe_api + _dsHanhTrinh[0].MaGa + "/" + _dsHanhTrinh[_dsHanhTrinh.Count - 1].MaGa + "/" + DateTime.Now.ToString("yyyy-MM-dd");
                    RaisePropertyChanged("Url");
                }
            }
        }

        public override void Destroy()
        {
            
        }


        public ObservableCollection<HanhTrinh> DSHanhTrinh
        {
            set
            {
                SetProperty(ref _dsHanhTrinh, value, nameof(DSHanhTrinh));
            }
            get
            {
                return _dsHanhTrinh;
            }
        }


        public string Url
        {
            set
            {
                SetProperty(ref _url, value, nameof(Url));
            }
            get
            {
                return _url;
            }
        }

        public DelegateCommand TraTimVeCommand { get; }

        public void OnTraTimVeCommandExecuted()
        {
            // Ignores taps while the previous navigation to timve is still running.
            if (_task == null || _task.IsCompleted)
            {
                _task = _navigationService.NavigateAsync("timve");
            }
        }
    }
}
