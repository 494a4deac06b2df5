/*
 * Keeps in-memory copies of the app's lists and settings and mirrors them to a MonkeyCache file
 * barrel. Each list getter reads its list from the barrel on the first call, falls back to an
 * empty list, and hooks CollectionChanged to raise that list's dirty flag. InitCacheData starts a
 * repeating ten-second timer that runs SaveCache on a worker thread. SaveCache writes the settings
 * object on every pass and each list only when its flag is set. Callers work on the returned
 * collections directly, so adding or removing items through them is what gets persisted.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Infra.Common.Helpers;
using MonkeyCache.FileStore;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;

using System.Linq;
using Xamarin.Forms;
using System.Collections;
using Newtonsoft.Json;

namespace AppSoatVe.Common.Services
{
    public class CommonDataService : ICommonDataService
    {
        /// <summary>
        /// Each key names one barrel entry. Getters and SaveCache must use the same key for a list,
        /// or a saved list is never read back.
        /// </summary>
        private const string _keyLoaiCho = "DsLoaiCho";
        private const string _keyNhomCho = "DsNhomCho";
        private const string _keyDoiTuong = "DsDoiTuong";
        private const string _keyTicket = "DsTicket";
        private const string _keyTicketCheck = "DsTicketCheck";
        private const string _keyToaXe = "DsToaXe";
        private const string _keyHanhTrinh = "DsHanhTrinh";
        private const string _keyLichSuSoatVe = "DsLichSuSoatVe";
        private const string _keyLichSuSoatVeChuaUpload = "DsLichSuSoatVeChuaUpload";
        private const string _keyCauHinhSuatAn = "DsCauHinhSuatAn";
        private const string _keyMacTau = "DsMacTau";
        private const string _keyCheckHanhLy = "DsCheckHanhLy";
        private const string _keyCongViec = "DsCongViec";
        private const string _keyGaHangHoa = "DsGaHangHoa";
        private const string _keyDataSettings = "DataSettings";

        /// <summary>
        /// In-memory lists, null until their getter first runs. Once loaded, the same instance is
        /// handed to every caller and written by SaveCache.
        /// </summary>
        private ObservableCollection<DMLoaiCho> _listLoaiCho;
        private ObservableCollection<DMDoiTuong> _listDoiTuong;
        private ObservableCollection<DMTicket> _listTicket;
        private ObservableCollection<TicketCheckItem> _listTicketCheck;
        private ObservableCollection<DMToaXe> _listToaXe;
        private ObservableCollection<HanhTrinh> _listHanhTrinh;
        private ObservableCollection<ValidationLog> _listLichSuSoatVeChuaUpload;
        private ObservableCollection<ValidationLog> _listLichSuSoatVe;
        private ObservableCollection<CauHinhSuatAn> _listCauHinhSuatAn;
        private ObservableCollection<DMTau> _listMacTau;
        private ObservableCollection<DMCongViec> _listCongViec;
        private ObservableCollection<HanhTrinh> _listGaHangHoa;
        private ObservableCollection<AppSoatVe.Common.Dto.BarCode> _listCheckHanhLy;

        private ConfigData _dataSetting;

        /// <summary>
        /// Dirty flags, one per list. They are set by the CollectionChanged handlers on the
        /// caller's thread, then read and cleared by SaveCache on a pool thread.
        /// </summary>
        private bool LoaiChoUpdate = false;
        private bool DoiTuongUpdate = false;
        private bool TicketUpdate = false;
        private bool TicketCheckUpdate = false;
        private bool ToaXeUpdate = false;
        private bool HanhTrinhUpdate = false;
        private bool LichSuSoatVeUpdate = false;
        private bool LichSuSoatVeChuaUploadUpdate = false;
        private bool CauHinhSuatAnUpdate = false;
        private bool MacTauUpdate = false;
        private bool CheckHanhLyUpdate = false;
        private bool CongViecUpdate = false;
        private bool GaHangHoaUpdate = false;

        /// <summary>
        /// Holds the running save so the timer never starts a second save while one is still in
        /// progress.
        /// </summary>
        private Task SaveCacheTask = null;

        public CommonDataService()
        {
            // Barrel.ApplicationId is static and picks the folder MonkeyCache stores into. It is
            // set here, before any Barrel.Current use in this class, and it also affects every
            // other Barrel user in the process.
            Barrel.ApplicationId = Settings.Current.AppName + ".Common";
        }

        /// <summary>
        /// Reads one entry. A missing entry gives null for these reference types, which the getters
        /// turn into an empty list with "??".
        /// </summary>
        private T TryGetCache<T>(string name)
        {
            T data;
            try
            {
                data = Barrel.Current.Get<T>(name);
            }
            catch
            {
                data = default(T);
                try
                {
                    // A read that throws, for example on content that no longer deserializes to T,
                    // removes the entry. A later read then finds nothing instead of failing the
                    // same way again.
                    Barrel.Current.Empty(name);
                }
                catch { }
            }
            return data;
        }

        /// <summary>
        /// Write failures are swallowed and leave the previous barrel content in place. In
        /// SaveCache the list's flag is already cleared by then, so that list is written again only
        /// after its next collection change.
        /// </summary>
        private void TrySetCache<T>(string key, T data, TimeSpan time)
        {
            try
            {
                Barrel.Current.Add(key, data, time);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns true in every case. Passing true empties the whole barrel before the timer
        /// starts, so lists loaded afterwards start empty.
        /// </summary>
        public bool InitCacheData(bool ClearCacheData)
        {
            if (ClearCacheData)
            {
                ClearCache();
            }

            // Device.StartTimer runs the callback on the UI thread and keeps repeating while it
            // returns true. This timer therefore fires every ten seconds for the life of the app,
            // and calling InitCacheData twice starts two timers.
            Device.StartTimer(
                   TimeSpan.FromSeconds(10),
                 () =>
                 {
                     // A new save starts only when none exists or the last one has completed. A
                     // tick that lands during a slow save is skipped, not queued.
                     if (SaveCacheTask == null)
                     {
                         SaveCacheTask = SaveCache();
                     }
                     else if (SaveCacheTask.IsCompleted)
                     {
                         SaveCacheTask = SaveCache();
                     }

                     return true;
                 });

            return true;
        }

        public Task SaveCache()
        {
            // The writes run on a pool thread, so the UI thread that owns the lists can change
            // them while they are being serialized.
            return Task.Run(() =>
            {
                if (Settings.Current != null)
                {
                    // new TimeSpan(10, 0, 0, 0) is ten days, the expiry used for every entry. The
                    // settings object is written on each pass regardless of flags, so edits to its
                    // properties are persisted within about ten seconds.
                    TrySetCache(_keyDataSettings, _dataSetting, new TimeSpan(10, 0, 0, 0));

                    // A list is written only if its CollectionChanged handler raised the flag
                    // since the last pass. Adding, removing or replacing items sets the flag;
                    // editing a property of an item already in the list does not. The flag is
                    // cleared before the write, so a change made while the list is written is
                    // written on the next pass.
                    if (LoaiChoUpdate)
                    {
                        LoaiChoUpdate = false;
                        TrySetCache(_keyLoaiCho, _listLoaiCho, new TimeSpan(10, 0, 0, 0));
                    }

                    if (DoiTuongUpdate)
                    {
                        DoiTuongUpdate = false;
                        TrySetCache(_keyDoiTuong, _listDoiTuong, new TimeSpan(10, 0, 0, 0));
                    }

                    if (TicketUpdate)
                    {
                        TicketUpdate = false;
                        TrySetCache(_keyTicket, _listTicket, new TimeSpan(10, 0, 0, 0));
                    }

                    if (TicketCheckUpdate)
                    {
                        TicketCheckUpdate = false;
                        TrySetCache(_keyTicketCheck, _listTicketCheck, new TimeSpan(10, 0, 0, 0));
                    }

                    if (ToaXeUpdate)
                    {
                        ToaXeUpdate = false;
                        TrySetCache(_keyToaXe, _listToaXe, new TimeSpan(10, 0, 0, 0));
                    }

                    if (HanhTrinhUpdate)
                    {
                        HanhTrinhUpdate = false;
                        TrySetCache(_keyHanhTrinh, _listHanhTrinh, new TimeSpan(10, 0, 0, 0));
                    }

                    if (LichSuSoatVeChuaUploadUpdate)
                    {
                        LichSuSoatVeChuaUploadUpdate = false;
                        TrySetCache(_keyLichSuSoatVeChuaUpload, _listLichSuSoatVeChuaUpload, new TimeSpan(10, 0, 0, 0));
                    }

                    if (LichSuSoatVeUpdate)
                    {
                        LichSuSoatVeUpdate = false;
                        TrySetCache(_keyLichSuSoatVe, _listLichSuSoatVe, new TimeSpan(10, 0, 0, 0));
                    }

                    if (CauHinhSuatAnUpdate)
                    {
                        CauHinhSuatAnUpdate = false;
                        TrySetCache(_keyCauHinhSuatAn, _listCauHinhSuatAn, new TimeSpan(10, 0, 0, 0));
                    }

                    if (MacTauUpdate)
                    {
                        MacTauUpdate = false;
                        TrySetCache(_keyMacTau, _listMacTau, new TimeSpan(10, 0, 0, 0));
                    }

                    if (CheckHanhLyUpdate)
                    {
                        CheckHanhLyUpdate = false;
                        TrySetCache(_keyCheckHanhLy, _listCheckHanhLy, new TimeSpan(10, 0, 0, 0));
                    }

                    if (CongViecUpdate)
                    {
                        CongViecUpdate = false;
                        TrySetCache(_keyCongViec, _listCongViec, new TimeSpan(10, 0, 0, 0));
                    }

                    if (GaHangHoaUpdate)
                    {
                        GaHangHoaUpdate = false;
                        TrySetCache(_keyGaHangHoa, _listGaHangHoa, new TimeSpan(10, 0, 0, 0));
                    }
                }

            });
        }

        public void ClearCache()
        {
            // Removes every entry in this barrel but keeps the in-memory lists. A list that
            // changes afterwards is written again by the next save pass.
            Barrel.Current.EmptyAll();
        }

        /// <summary>
        /// Loading and then clearing each list leaves its barrel entry as it is, because the
        /// freshly loaded instance has no handler and sets no flag. Each field is then set to null,
        /// so the next getter call builds a new instance from whatever the barrel still holds. The
        /// lists for LoaiCho, DoiTuong, LichSuSoatVeChuaUpload and CheckHanhLy, and the in-memory
        /// settings object, are not touched.
        /// </summary>
        public void ClearData()
        {
            _listTicket = TryGetCache<ObservableCollection<DMTicket>>(_keyTicket) ?? new ObservableCollection<DMTicket>();
            _listTicket.Clear();
            _listTicket = null;

            _listToaXe = TryGetCache<ObservableCollection<DMToaXe>>(_keyToaXe) ?? new ObservableCollection<DMToaXe>();
            _listToaXe.Clear();
            _listToaXe = null;

            _listHanhTrinh = TryGetCache<ObservableCollection<HanhTrinh>>(_keyHanhTrinh) ?? new ObservableCollection<HanhTrinh>();
            _listHanhTrinh.Clear();
            _listHanhTrinh = null;

            _listLichSuSoatVe = TryGetCache<ObservableCollection<ValidationLog>>(_keyLichSuSoatVe) ?? new ObservableCollection<ValidationLog>();
            _listLichSuSoatVe.Clear();
            _listLichSuSoatVe = null;

            _listCauHinhSuatAn = TryGetCache<ObservableCollection<CauHinhSuatAn>>(_keyCauHinhSuatAn) ?? new ObservableCollection<CauHinhSuatAn>();
            _listCauHinhSuatAn.Clear();
            _listCauHinhSuatAn = null;

            _listMacTau = TryGetCache<ObservableCollection<DMTau>>(_keyMacTau) ?? new ObservableCollection<DMTau>();
            _listMacTau.Clear();
            _listMacTau = null;

            _listTicketCheck = TryGetCache<ObservableCollection<TicketCheckItem>>(_keyTicketCheck) ?? new ObservableCollection<TicketCheckItem>();
            _listTicketCheck.Clear();
            _listTicketCheck = null;

            _listCongViec = TryGetCache<ObservableCollection<DMCongViec>>(_keyCongViec) ?? new ObservableCollection<DMCongViec>();
            _listCongViec.Clear();
            _listCongViec = null;

            _listGaHangHoa = TryGetCache<ObservableCollection<HanhTrinh>>(_keyGaHangHoa) ?? new ObservableCollection<HanhTrinh>();
            _listGaHangHoa.Clear();
            _listGaHangHoa = null;

            // Only the settings entry is removed from the barrel here. The next save pass writes
            // _dataSetting again if it is still set.
            Barrel.Current.Empty(_keyDataSettings);
        }

        public void CleanSettings()
        {
            // Removes only the stored settings. The in-memory _dataSetting stays and is rewritten
            // by the next save pass.
            Barrel.Current.Empty(_keyDataSettings);
        }

        /// <summary>
        /// Writes the history list at once, skipping the timer. Its flag is left as it is, so a
        /// pending change is written a second time on the next pass.
        /// </summary>
        public void SaveListLichSuSoatVe()
        {
            if (_listLichSuSoatVe != null)
            {
                TrySetCache(_keyLichSuSoatVe, _listLichSuSoatVe, new TimeSpan(10, 0, 0, 0));
            }
        }

        /// <summary>
        /// Loaded once and then shared. Because SaveCache writes this same instance on every pass,
        /// callers can change its properties without any further call.
        /// </summary>
        public ConfigData GetConfigData()
        {
            if (_dataSetting == null)
            {
                _dataSetting =
                TryGetCache<ConfigData>(_keyDataSettings)
                   ?? new ConfigData();
            }

            return _dataSetting;
        }

        /// <summary>
        /// The handler is attached only on the call that loads the list, so each instance gets
        /// exactly one handler. Replacing the field elsewhere would leave the new instance without
        /// one.
        /// </summary>
        public ObservableCollection<DMLoaiCho> getListLoaiCho()
        {
            if (_listLoaiCho == null)
            {
                _listLoaiCho =
                  TryGetCache<ObservableCollection<DMLoaiCho>>(_keyLoaiCho)
                     ?? new ObservableCollection<DMLoaiCho>();

                if (_listLoaiCho != null)
                {
                    _listLoaiCho.CollectionChanged += (s, e) =>
                    {
                        LoaiChoUpdate = true;
                    };
                }
            }

            return _listLoaiCho;
        }

        public ObservableCollection<DMDoiTuong> getListDoiTuong()
        {
            if (_listDoiTuong == null)
            {
                _listDoiTuong =
                  TryGetCache<ObservableCollection<DMDoiTuong>>(_keyDoiTuong)
                     ?? new ObservableCollection<DMDoiTuong>();

                if (_listDoiTuong != null)
                {
                    _listDoiTuong.CollectionChanged += (s, e) =>
                    {
                        DoiTuongUpdate = true;
                    };
                }
            }

            return _listDoiTuong;
        }

        public ObservableCollection<HanhTrinh> getListGaHangHoa()
        {
            if (_listGaHangHoa == null)
            {
                _listGaHangHoa =
                  TryGetCache<ObservableCollection<HanhTrinh>>(_keyGaHangHoa)
                     ?? new ObservableCollection<HanhTrinh>();

                if (_listGaHangHoa != null)
                {
                    _listGaHangHoa.CollectionChanged += (s, e) =>
                    {
                        GaHangHoaUpdate = true;
                    };
                }
            }

            return _listGaHangHoa;
        }

        public ObservableCollection<DMTicket> getListTicket()
        {
            if (_listTicket == null)
            {
                _listTicket =
                  TryGetCache<ObservableCollection<DMTicket>>(_keyTicket)
                     ?? new ObservableCollection<DMTicket>();

                if (_listTicket != null)
                {
                    _listTicket.CollectionChanged += (s, e) =>
                    {
                        TicketUpdate = true;
                    };
                }
            }

            return _listTicket;
        }


        /// <summary>
        /// Shares _listTicket and its loading path with getListTicket, so whichever runs first
        /// attaches the one TicketUpdate handler.
        /// </summary>
        public IEnumerable<DMTicket> getListTicketBySearch(GetTicketsInput input)
        {
            if (_listTicket == null)
            {
                _listTicket =
                  TryGetCache<ObservableCollection<DMTicket>>(_keyTicket)
                     ?? new ObservableCollection<DMTicket>();
                _listTicket.CollectionChanged += (s, e) =>
                {
                    TicketUpdate = true;
                };
            }

            // Filters are tried in a fixed order: station, then train number with date, then
            // keyword, then QR checksum, then ID number, then no filter. Only the first non-blank
            // input field is used. The result is a deferred LINQ query over the live list, so it
            // reflects the list when enumerated, and changing the list during enumeration throws.
            IEnumerable<DMTicket> items;

            if (_listTicket != null)
            {
                // The custom format copies "T" literally, so this is the departure day followed by
                // "T". A ticket's "s" (sortable) form is day, "T" and then time, so the StartsWith
                // test below matches tickets on the same calendar day at any time and rejects
                // other days.
                var departureDateText = input.NgayXP.ToString("yyyy-MM-ddT");

                if (!string.IsNullOrWhiteSpace(input.MaGa))
                {
                    // In the station and train branches, tickets whose Status starts with "T" are
                    // excluded. A null Status would throw when the query is enumerated.
                    items = _listTicket.Where(x => x.MaGaDi == input.MaGa && !x.Status.StartsWith("T"));
                }
                else if (!string.IsNullOrWhiteSpace(input.MacTau))
                {
                    items = _listTicket.Where(x => x.MacTau == input.MacTau && x.NgayXP.ToString("s").StartsWith(departureDateText) && !x.Status.StartsWith("T"));
                }
                else if (!string.IsNullOrWhiteSpace(input.Keyword))
                {
                    long ticketId;

                    // A numeric keyword can also match by TicketId. A non-numeric one leaves
                    // ticketParsed false, so only the text comparisons apply.
                    bool ticketParsed = long.TryParse(input.Keyword, out ticketId);

                    var keyword = input.Keyword.ToUpper();

                    // Booking code and ID number are compared both as typed and upper-cased with
                    // the current culture. For example, keyword "ab12" matches a booking code of
                    // "ab12" or "AB12", but not "Ab12".
                    items = _listTicket.Where(x => (ticketParsed && x.TicketId == ticketId) || (x.BookingCode == input.Keyword) || (x.BookingCode == keyword) || (x.CMND == input.Keyword) || (x.CMND == keyword));
                }
                else if (!string.IsNullOrWhiteSpace(input.QRCode))
                {
                    // The values are copied into locals so the deferred query uses them as they
                    // are now, not as they are if the input object is changed before enumeration.
                    // A ticket must match both checksum and TicketId.
                    var checksum = input.QRCode;
                    var ticketId = input.TicketId;
                    items = _listTicket.Where(x => checksum == x.CheckSum && x.TicketId == ticketId);
                }
                else if (!string.IsNullOrWhiteSpace(input.CMND))
                {
                    var passenger = input.CMND;
                    var ticketId = input.TicketId;
                    items = _listTicket.Where(x => passenger == x.CMND && x.TicketId == ticketId);
                }
                else
                {
                    items = _listTicket;
                }

                return items;
            }

            return null;
        }

        public ObservableCollection<TicketCheckItem> getListTicketCheck()
        {
            if (_listTicketCheck == null)
            {
                _listTicketCheck =
                  TryGetCache<ObservableCollection<TicketCheckItem>>(_keyTicketCheck) ??
                   new ObservableCollection<TicketCheckItem>();

                if (_listTicketCheck != null)
                {
                    _listTicketCheck.CollectionChanged += (s, e) =>
                    {
                        TicketCheckUpdate = true;
                    };
                }
            }

            return _listTicketCheck;
        }

        /// <summary>
        /// Upserts by TicketId. If the list was never loaded, it is loaded first so the handler
        /// exists and the change is saved.
        /// </summary>
        public void UpdateTicketCheckItem(TicketCheckItem ticketCheck)
        {
            if (_listTicketCheck == null)
            {
                getListTicketCheck();
            }

            if (_listTicketCheck != null)
            {
                // Only the first entry with this TicketId is replaced, so duplicates already in
                // the list stay.
                var item = _listTicketCheck.Where(x => x.TicketId == ticketCheck.TicketId).FirstOrDefault();

                if (item != null)
                {
                    // Replacing is done by Remove then Add, not by assigning an index. The entry
                    // moves to the end of the list, two CollectionChanged events fire, and
                    // TicketCheckUpdate is set either way.
                    _listTicketCheck.Remove(item);
                    _listTicketCheck.Add(ticketCheck);
                }
                else
                {
                    _listTicketCheck.Add(ticketCheck);
                }
            }
        }

        public ObservableCollection<DMToaXe> getListToaXe()
        {
            if (_listToaXe == null)
            {
                _listToaXe =
                  TryGetCache<ObservableCollection<DMToaXe>>(_keyToaXe)
                     ?? new ObservableCollection<DMToaXe>();

                if (_listToaXe != null)
                {
                    _listToaXe.CollectionChanged += (s, e) =>
                    {
                        ToaXeUpdate = true;
                    };
                }
            }

            return _listToaXe;
        }

        public ObservableCollection<HanhTrinh> getListHanhTrinh()
        {
            if (_listHanhTrinh == null)
            {
                _listHanhTrinh =
                  TryGetCache<ObservableCollection<HanhTrinh>>(_keyHanhTrinh)
                     ?? new ObservableCollection<HanhTrinh>();

                if (_listHanhTrinh != null)
                {
                    _listHanhTrinh.CollectionChanged += (s, e) =>
                    {
                        HanhTrinhUpdate = true;
                    };
                }
            }

            return _listHanhTrinh;
        }

        /// <summary>
        /// Holds log entries read by UpdateValidationLog, which matches on Uploaded == false.
        /// </summary>
        public ObservableCollection<ValidationLog> getListLichSuSoatVeChuaUpload()
        {
            if (_listLichSuSoatVeChuaUpload == null)
            {
                _listLichSuSoatVeChuaUpload =
                  TryGetCache<ObservableCollection<ValidationLog>>(_keyLichSuSoatVeChuaUpload)
                     ?? new ObservableCollection<ValidationLog>();

                if (_listLichSuSoatVeChuaUpload != null)
                {
                    _listLichSuSoatVeChuaUpload.CollectionChanged += (s, e) =>
                    {
                        LichSuSoatVeChuaUploadUpdate = true;
                    };
                }
            }

            return _listLichSuSoatVeChuaUpload;
        }

        public ObservableCollection<ValidationLog> getListLichSuSoatVe()
        {
            if (_listLichSuSoatVe == null)
            {
                _listLichSuSoatVe =
                  TryGetCache<ObservableCollection<ValidationLog>>(_keyLichSuSoatVe)
                     ?? new ObservableCollection<ValidationLog>();

                if (_listLichSuSoatVe != null)
                {
                    _listLichSuSoatVe.CollectionChanged += (s, e) =>
                    {
                        LichSuSoatVeUpdate = true;
                    };
                }
            }

            return _listLichSuSoatVe;
        }

        public ObservableCollection<CauHinhSuatAn> getListCauHinhSuatAn()
        {
            if (_listCauHinhSuatAn == null)
            {
                _listCauHinhSuatAn =
                  TryGetCache<ObservableCollection<CauHinhSuatAn>>(_keyCauHinhSuatAn)
                     ?? new ObservableCollection<CauHinhSuatAn>();

                if (_listCauHinhSuatAn != null)
                {
                    _listCauHinhSuatAn.CollectionChanged += (s, e) =>
                    {
                        CauHinhSuatAnUpdate = true;
                    };
                }
            }

            return _listCauHinhSuatAn;
        }

        public ObservableCollection<DMTau> getListMacTau()
        {
            if (_listMacTau == null)
            {
                _listMacTau =
                  TryGetCache<ObservableCollection<DMTau>>(_keyMacTau)
                     ?? new ObservableCollection<DMTau>();

                if (_listMacTau != null)
                {
                    _listMacTau.CollectionChanged += (s, e) =>
                    {
                        MacTauUpdate = true;
                    };
                }
            }

            return _listMacTau;
        }

        /// <summary>
        /// BarCode here resolves to the Dto type, the same type as the field.
        /// </summary>
        public ObservableCollection<BarCode> getListCheckHanhLy()
        {
            if (_listCheckHanhLy == null)
            {
                _listCheckHanhLy =
                  TryGetCache<ObservableCollection<BarCode>>(_keyCheckHanhLy)
                     ?? new ObservableCollection<BarCode>();

                if (_listCheckHanhLy != null)
                {
                    _listCheckHanhLy.CollectionChanged += (s, e) =>
                    {
                        CheckHanhLyUpdate = true;
                    };
                }
            }

            return _listCheckHanhLy;
        }

        /// <summary>
        /// Runs on a pool thread and loads the pending-upload list first if needed.
        /// </summary>
        public Task UpdateValidationLog(long ticketId, int code)
        {
            return Task.Run(() =>
            {
                if (_listLichSuSoatVeChuaUpload == null)
                {
                    getListLichSuSoatVeChuaUpload();
                }

                // Takes the most recent entry for this ticket that is still InValidated and not
                // uploaded. For example, with two such entries for the same ticket, only the later
                // one is changed.
                var item = _listLichSuSoatVeChuaUpload.Where(x => x.TicketId == ticketId
                && x.Result == ResultCode.InValidated && x.Uploaded == false).LastOrDefault();
                if (item != null)
                {
                    // The cast accepts any int, including values that are not defined in
                    // ResultCode.
                    item.Result = (ResultCode)code;
                    // Changing a property raises no CollectionChanged, so the list is written
                    // directly here. Without a match nothing is written.
                    TrySetCache(_keyLichSuSoatVeChuaUpload, _listLichSuSoatVeChuaUpload, new TimeSpan(10, 0, 0, 0));
                }
            });
        }

        /// <summary>
        /// Same lazy load and single handler as the other getters, raising CongViecUpdate for the
        /// next save pass.
        /// </summary>
        public ObservableCollection<DMCongViec> getListCongViec()
        {
            if (_listCongViec == null)
            {
                _listCongViec =
                  TryGetCache<ObservableCollection<DMCongViec>>(_keyCongViec)
                     ?? new ObservableCollection<DMCongViec>();

                if (_listCongViec != null)
                {
                    _listCongViec.CollectionChanged += (s, e) =>
                    {
                        CongViecUpdate = true;
                    };
                }
            }

            return _listCongViec;
        }
    }
}
