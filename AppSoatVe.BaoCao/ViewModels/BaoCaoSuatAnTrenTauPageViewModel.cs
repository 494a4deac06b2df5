/*
 * Builds a per-coach meal report for the train. Meal slots come from the meal configuration,
 * grouped by meal type and day number. For the selected slot, each coach gets a count and a list
 * of seats whose tickets overlap the slot's time window. LoadData runs on first navigation: it
 * fills the slot list, keeps only slots with at least one overlapping ticket, selects the first
 * one and builds the report from the configured window. Choosing another slot or editing the
 * from/to time pickers rebuilds the report from the edited window, and IsLoadData keeps the picker
 * setters from rebuilding until a load or slot switch has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AppSoatVe.BaoCao.Events;
using AppSoatVe.BaoCao.Models;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoSuatAnTrenTauPageViewModel : BaseViewModel
    {

        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        /// <summary>
        /// Only the back command sets this; every command checks it, so taps are ignored while a
        /// back navigation is still running.
        /// </summary>
        private Task _task;
        /// <summary>
        /// The selected slot. It starts as an empty placeholder so the first slot switch can clear
        /// its IsSelected flag without a null check. The pickers edit its times in place, so a slot
        /// keeps its edited window when it is chosen again.
        /// </summary>
        private MenuCauHinhSuatAn _menuHienTai;
        private ObservableCollection<BaoCaoSuatAnItem> _data;
        private ObservableCollection<MenuCauHinhSuatAn> _dsMenuSuatAn;
        private TimeSpan _gioTu;
        private TimeSpan _gioDen;
		/// <summary>
		/// False while a load or slot switch is running, so writes to GioTu or GioDen then do not
		/// rebuild the report. It is set true only after a report has been built.
		/// </summary>
		private bool IsLoadData { get; set; } 

		public BaoCaoSuatAnTrenTauPageViewModel(INavigationService navigationService
			, IPageDialogService pageDialogService
            , IEventAggregator eventAggregator
            , ICommonDataService commonDataService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);

            // The subscription is removed in Destroy. The handler runs on the UI thread because it
            // may show a dialog.
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Subscribe(onFinishGetBaoCaoTongHopEvent, ThreadOption.UIThread);

            SelectBaoCaoItemCommand = new DelegateCommand<BaoCaoSuatAnItem>(OnSelectBaoCaoItemCommandExecuted);
            SelectMenuSuatAnCommand = new DelegateCommand<MenuCauHinhSuatAn>(OnSelectMenuSuatAnCommandExecuted);

            _data = new ObservableCollection<BaoCaoSuatAnItem>();
            _dsMenuSuatAn = new ObservableCollection<MenuCauHinhSuatAn>();
            _menuHienTai = new MenuCauHinhSuatAn();
			IsLoadData = false;
		}

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only a fresh navigation loads. LoadData appends to the slot list without clearing
            // it, so loading again on a return navigation would duplicate the slots.
            if (parameters.GetNavigationMode() == Prism.Navigation.NavigationMode.New)
            {
                LoadData();
            }
        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Unsubscribe(onFinishGetBaoCaoTongHopEvent);
        }

		#region properties 
		public MenuCauHinhSuatAn MenuHienTai
		{
			get { return _menuHienTai; }
			set { SetProperty(ref _menuHienTai, value); }
		}
		public ObservableCollection<BaoCaoSuatAnItem> Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }
        public ObservableCollection<MenuCauHinhSuatAn> DSMenuSuatAn
        {
            get { return _dsMenuSuatAn; }
            set { SetProperty(ref _dsMenuSuatAn, value); }
        }
        public TimeSpan GioTu
        {
            get { return _gioTu; }
            set
            {
				SetProperty(ref _gioTu, value);
				if (IsLoadData)
				{
					// Keeps the date of each end of the slot and replaces only its time with the
					// picker values. For example, a start of 05/03 11:00 with GioTu set to 11:30
					// becomes 05/03 11:30. Both ends are rebuilt because either may have changed,
					// then the report reloads with isSearch true so these edited times are used.
					_menuHienTai.NgayGioAnTu = _menuHienTai.NgayGioAnTu.Date.AddTicks(_gioTu.Ticks);
					_menuHienTai.NgayGioAnDen = _menuHienTai.NgayGioAnDen.Date.AddTicks(_gioDen.Ticks);
					Loadticket(true);
				}
			}
        }

        public TimeSpan GioDen
        {
            get { return _gioDen; }
            set
            {
				SetProperty(ref _gioDen, value);
				if (IsLoadData)
				{
					_menuHienTai.NgayGioAnTu = _menuHienTai.NgayGioAnTu.Date.AddTicks(_gioTu.Ticks);
					_menuHienTai.NgayGioAnDen = _menuHienTai.NgayGioAnDen.Date.AddTicks(_gioDen.Ticks);
					Loadticket(true);
				}
			}
        }
        #endregion

        #region Commands

        #region Back Command

        public DelegateCommand GoBackCommand { get; }

        private void OnBackCommandExecuted()
        {
            if (_task == null || _task.IsCompleted)
                _task = _navigationService.GoBackAsync();
        }
        #endregion

        #region Select Bao cao Item Command

        public DelegateCommand<BaoCaoSuatAnItem> SelectBaoCaoItemCommand { get; }

        public async void OnSelectBaoCaoItemCommandExecuted( BaoCaoSuatAnItem item)
        {
            if (_task == null || _task.IsCompleted)
            {
                // Skips the total row, labelled "Tổng", and rows without a coach number, so only
                // coach rows show their seat list.
                if (item != null && !string.IsNullOrEmpty(item.ToaSo) && item.ToaSo != "Tổng")
                {
                    string thongTinHK = "Toa số: " + item.ToaSo + "\r\n-> Các chỗ số: \r\n" + item.ListChos;
                    await _pageDialogService.DisplayAlertAsync("Thông tin hành khách trên tàu", thongTinHK , "Thoát");
                }
            }
        }


        #endregion

        #region Select Bao cao MainMenu Command

        public DelegateCommand<MenuCauHinhSuatAn> SelectMenuSuatAnCommand { get; }

        public void OnSelectMenuSuatAnCommandExecuted(MenuCauHinhSuatAn menu)
        {
            if (_task == null || _task.IsCompleted)
            {
				// Cleared first so the picker setters do not rebuild during the switch. It is
				// re-enabled only after the rebuild below.
				IsLoadData = false;
				// The flag is changed and RaiseObjChange called on both the old and the new slot,
				// so the list can redraw which slot is highlighted.
				_menuHienTai.IsSelected = false;
				_menuHienTai.RaiseObjChange();
				_menuHienTai = menu;
				_menuHienTai.IsSelected = true;
				_menuHienTai.RaiseObjChange();
				// Sets the fields directly and notifies by name, bypassing the setters' reload, so
				// the pickers show the new slot's window without an extra rebuild.
				_gioTu = _menuHienTai.NgayGioAnTu.TimeOfDay;
				_gioDen = _menuHienTai.NgayGioAnDen.TimeOfDay;
                RaisePropertyChanged("GioTu");
                RaisePropertyChanged("GioDen");
				// Passes true so the report uses the slot's window as the pickers now show it.
				Loadticket(true);
				IsLoadData = true;
			}
            
        }

        #endregion

        #endregion

        #region Event
        private async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            // Shows only error messages that have text; other results of the background job are
            // ignored here.
            if (msg.Code == "ERROR" && !string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }

        #endregion

        #region Valid Data
        public async void LoadData()
        {
			try
			{
				// Only the ChucDanh values TroLyDoanTau and Canbohanhtrinh load anything; any
				// other role leaves the page empty.
				if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.TroLyDoanTau || _commonDataService.GetConfigData().ChucDanh == ChucDanh.Canbohanhtrinh)
				{
                    // Makes one slot per (LoaiBua, NgaySo) pair. Its window and exclusion lists
                    // come from the first config row of the group. Its Key "LoaiBua|NgaySo", e.g.
                    // "1|2", is later matched against the config rows again by CheckMenuEnable and
                    // Loadticket.
                    var dt = _commonDataService.getListCauHinhSuatAn().GroupBy(x => new { x.LoaiBua, x.NgaySo });
                    var list = new List<MenuCauHinhSuatAn>();
                    int id = 1;
                    foreach (var it in dt)
                    {
                        var b = new MenuCauHinhSuatAn();
                        b.Key = it.Key.LoaiBua.ToString() + "|" + it.Key.NgaySo.ToString();
                        b.ID = id;
                        b.NgayGioAnTu = it.First().NgayGioAnTu;
                        b.NgayGioAnDen = it.First().NgayGioAnDen;
                        b.LoaiTruGaDiKM = it.First().LoaiTruGaDiKM;
                        b.LoaiTruGaDenKM = it.First().LoaiTruGaDenKM;
                        // The title is the meal name plus the departure date shifted by NgaySo
                        // days. For example, LoaiBua 1 and NgaySo 2 with departure 05/03 gives
                        // "Trưa 07/03". Other LoaiBua values leave TieuDe unset.
                        switch (it.Key.LoaiBua)
                        {
                            case 0:
                                b.TieuDe = "Sáng " + _commonDataService.GetConfigData().NgayXP.AddDays(it.Key.NgaySo).ToString("dd/MM");
                                break;
                            case 1:
                                b.TieuDe = "Trưa " + _commonDataService.GetConfigData().NgayXP.AddDays(it.Key.NgaySo).ToString("dd/MM");
                                break;
                            case 2:
                                b.TieuDe = "Tối " + _commonDataService.GetConfigData().NgayXP.AddDays(it.Key.NgaySo).ToString("dd/MM");
                                break;
                            default:
                                break;
                        }
                        id++;
                        list.Add(b);
                    }
					// Fewer than two slots is treated as missing route data, and the load stops
					// with a message.
					if (list == null || (list != null && list.Count() < 2))
					{
						await _pageDialogService.DisplayAlertAsync("Thông báo ", "Không có thông tin hành trình của tàu. Vui lòng nạp lại dữ liệu.", "Đóng thông báo");
						return;
					}

					if (_commonDataService.getListTicket().Count == 0)
					{
						await _pageDialogService.DisplayAlertAsync("Thông báo ", "Chưa có dữ liệu về vé, vui lòng nạp lại dữ liệu.", "Đóng thông báo");
						return;
					}

					// Only slots with at least one overlapping active ticket are offered. If none
					// pass, no slot is selected and Loadticket only clears the report.
					foreach (var menu in list)
					{
						if (CheckMenuEnable(menu))
						{
							_dsMenuSuatAn.Add(menu);
						}
					}
					if (_dsMenuSuatAn != null && _dsMenuSuatAn.Count > 0)
					{
						_menuHienTai = _dsMenuSuatAn[0];
						_menuHienTai.IsSelected = true;
						_menuHienTai.RaiseObjChange();
						_gioTu = _menuHienTai.NgayGioAnTu.TimeOfDay;
						_gioDen = _menuHienTai.NgayGioAnDen.TimeOfDay;
					}

					RaisePropertyChanged("GioTu");
					RaisePropertyChanged("GioDen");
					RaisePropertyChanged("DSMenuSuatAn");
					// Passing false makes this first report use the configured window of the
					// matching config row. IsLoadData becomes true only after this, which enables
					// reloads from the pickers.
					Loadticket(false);
					IsLoadData = true;
				}
			}
			catch (Exception ex)
			{
				// Any exception during the load is shown as an alert instead of propagating,
				// including a parse failure inside CheckMenuEnable or Loadticket.
				await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", ex.Message, "Đóng thông báo");
			}
        }

		/// <summary>
		/// Finds the config row whose LoaiBua|NgaySo matches the slot's key. Returns true if any
		/// ticket whose Status does not start with "T" overlaps that window: it must arrive after
		/// the window opens and depart before it closes. For example, a window of 11:00–13:00
		/// counts a ticket running 10:00–12:00 but not one arriving at exactly 11:00. If no row
		/// matches, the default dates make the test false.
		/// </summary>
		public bool CheckMenuEnable(MenuCauHinhSuatAn itemMenu)
		{
			var list = _commonDataService.getListCauHinhSuatAn();
			var temp = new CauHinhSuatAn();
			foreach (var hd in list)
			{
				if (itemMenu.Key == hd.LoaiBua.ToString() + "|" + hd.NgaySo.ToString())
				{
					var tt = itemMenu.Key.Split('|');
					temp.LoaiBua = int.Parse(tt[0]);
					temp.NgaySo = int.Parse(tt[1]);
					temp.NgayGioAnTu = hd.NgayGioAnTu;
					temp.NgayGioAnDen = hd.NgayGioAnDen;
					temp.LoaiTruGaDiKM = hd.LoaiTruGaDiKM;
					temp.LoaiTruGaDenKM = hd.LoaiTruGaDenKM;
					break;
				}
			}
			if (_commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T")).Any(x => x.NgayGioDen > temp.NgayGioAnTu && x.NgayGioDi < temp.NgayGioAnDen))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the report for the selected slot. With isSearch true it uses the slot's own,
		/// possibly picker-edited, window and exclusion lists; with false it uses those of the
		/// matching config row. If there are no slots it only clears the report.
		/// </summary>
		public void Loadticket(bool isSearch)
		{
			_data.Clear();
			var tickets = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T"));
			var baocao = new List<BaoCaoSuatAnItem>();
			if (_dsMenuSuatAn != null && _dsMenuSuatAn.Count() > 0)
			{
                var count = 0;
				var temp = new CauHinhSuatAn();
				foreach (var hd in _commonDataService.getListCauHinhSuatAn())
				{
					if (_menuHienTai.Key == hd.LoaiBua.ToString() + "|" + hd.NgaySo.ToString())
					{
						var tt = _menuHienTai.Key.Split('|');
						temp.LoaiBua = int.Parse(tt[0]);
						temp.NgaySo = int.Parse(tt[1]);
						temp.NgayGioAnTu = isSearch ? _menuHienTai.NgayGioAnTu : hd.NgayGioAnTu;
						temp.NgayGioAnDen = isSearch ? _menuHienTai.NgayGioAnDen : hd.NgayGioAnDen;
						temp.LoaiTruGaDiKM = isSearch ? _menuHienTai.LoaiTruGaDiKM : hd.LoaiTruGaDiKM;
						temp.LoaiTruGaDenKM = isSearch ? _menuHienTai.LoaiTruGaDenKM : hd.LoaiTruGaDenKM;
                        break;
					}
				}
				if (temp != null)
				{
                    // Both flags start true and are recomputed only when the matching exclusion
                    // list is non-empty, so an empty list excludes nothing.
                    bool CheckLTGDi = true;
                    bool CheckLTGDen = true ;
                    string ListCho = "";
					foreach (var it in tickets.GroupBy(i => i.ToaSo))
					{
						ListCho = "";
						foreach (var bb in it)
						{
                            if (temp.LoaiTruGaDiKM != null && temp.LoaiTruGaDiKM.Length > 0)
							{
								// The exclusion lists are comma-separated km marks. A ticket
								// boarding at a listed GaDiKm, or leaving at a listed GaDenKm, is
								// left out; for example, "0,120" drops tickets boarding at km 0 or
								// 120. A non-numeric entry makes int.Parse throw.
								CheckLTGDi = !temp.LoaiTruGaDiKM.Split(',').Select(int.Parse).ToList().Contains(bb.GaDiKm);
							}
                            if (temp.LoaiTruGaDenKM != null && temp.LoaiTruGaDenKM.Length > 0)
							{
								CheckLTGDen = !temp.LoaiTruGaDenKM.Split(',').Select(int.Parse).ToList().Contains(bb.GaDenKm);
							}
							if (bb.NgayGioDen > temp.NgayGioAnTu && bb.NgayGioDi < temp.NgayGioAnDen && CheckLTGDi && CheckLTGDen)
							{
                                ListCho = ListCho + bb.ChoSo.ToString() + " , ";
								count++;
							}
						}
						// A coach with no matching ticket gets no row. count is reset only after a
						// row is added, because otherwise it is already zero.
						if (count > 0)
						{
                            if(ListCho.Length > 0)
                            {
								// Removes the trailing " , " separator, e.g. "12 , 15 , " becomes
								// "12 , 15".
								ListCho = ListCho.Remove(ListCho.Length - 3);

							}
                            else
							{
								ListCho = "Không có";
							}
							// The time label shows hours unpadded and minutes padded, e.g.
							// 9:05–13:30 gives "9h05 - 13h30".
							baocao.Add(new BaoCaoSuatAnItem()
							{
								ThoiGian = temp.NgayGioAnTu.Hour.ToString() + "h" + temp.NgayGioAnTu.Minute.ToString("00") + " - " + temp.NgayGioAnDen.Hour.ToString() + "h" + temp.NgayGioAnDen.Minute.ToString("00"),
								MaGa = "",
								ToaSo = it.Key,
								SoLuong = count,
								ListChos = ListCho
							});
							count = 0;
						}
					}
				}
				// The total row sums the coach counts and goes after the coach rows. Those rows
				// are sorted by ToaSo as strings, so "10" comes before "2".
				var tong = new BaoCaoSuatAnItem() { ThoiGian = "", MaGa = "", ToaSo = "Tổng", SoLuong = baocao.Sum(f => f.SoLuong) };
				// A new collection replaces _data and Data is raised by name, so the Clear at the
				// top only emptied the previous collection.
				_data = new ObservableCollection<BaoCaoSuatAnItem>(baocao.OrderBy(x => x.ToaSo));
				_data.Add(tong);
				RaisePropertyChanged("Data");
			}
		}
		#endregion
	}
}
