/*
 * Holds a photo viewer's list of links and current index, both read from navigation parameters
 * when the page first opens. It shows a "position/count" label that is raised again whenever
 * either value changes, and a command goes back.
 */
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;

namespace AppSoatVe.Common.ViewModels
{
    /// <summary>
    /// Shows the links in "dsHinhAnh", opening on the one at "index".
    /// </summary>
    public class DetailImageViewModel : BaseViewModel
    {
        private List<string> _dsHinhAnh;
        private int _position;

        public DetailImageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _dsHinhAnh = new List<string>();
            GoBackCommand = new DelegateCommand(OnGoBackCommandExecuted);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Parameters are read only on forward navigation, so returning to this page keeps the
            // current list and position.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // A missing list becomes empty, so ViTriText can read Count and shows blank text.
                DSHinhAnh = parameters.GetValue<List<string>>("dsHinhAnh") ?? new List<string>();
                Position = parameters.GetValue<int>("index");
            }
        }

        public List<string> DSHinhAnh
        {
            get { return _dsHinhAnh; }
            // Prism runs this callback only when the value actually changes, so the label
            // refreshes with it.
            set { SetProperty(ref _dsHinhAnh, value, () => RaisePropertyChanged(nameof(ViTriText))); }
        }

        public int Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value, () => RaisePropertyChanged(nameof(ViTriText))); }
        }

        /// <summary>
        /// For example "2/5" on the second of five photos.
        /// </summary>
        public string ViTriText => _dsHinhAnh.Count == 0 ? "" : (_position + 1) + "/" + _dsHinhAnh.Count;

        public DelegateCommand GoBackCommand { get; }
        public async void OnGoBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }
    }
}
