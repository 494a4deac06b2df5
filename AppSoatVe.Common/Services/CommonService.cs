/*
 * Connects the app's screens to the ticket-checking server. Each public method calls the matching
 * DatabaseApiAdapter endpoint with the current user name and access token, mostly inside Task.Run.
 * Results usually reach callers as a Prism event carrying a BackGrndMsg, not as a return value.
 * The catalog, ticket, request and validation-log lists live in the injected ICommonDataService
 * and are refilled in place. Ticket loading and searching take display names from the object-type
 * and seat-type catalogs, so those catalogs must be filled first. Validations recorded by
 * MarkValidated wait in a pending list until LogLichSuSoatVeAsync uploads them and moves them into
 * the history list.
 */
using AppSoatVe.Common.Adapter;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using Infra.Common.DTO;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace AppSoatVe.Common.Services
{
    /// <summary>
    /// Most server calls count as successful only when StatusCode is 0 and Data is non-null. Any
    /// other response publishes an "ERROR" BackGrndMsg whose text is the server's Message and whose
    /// payload is null. Exceptions are caught only in NapDuLieusAsync. Elsewhere they stay in the
    /// returned task.
    /// </summary>
    public class CommonService : ICommonService
    {
        /// <summary>
        /// Carries every result notification to subscribers; the event type tells them which
        /// operation finished.
        /// </summary>
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Milliseconds to wait before a long server call, so a loading indicator raised by the
        /// caller can render first.
        /// </summary>
        const int DelayForUIUpdate = 250;
        /// <summary>
        /// Owns the cached lists and the config data (role, station, train, departure date) that
        /// these methods read and mutate.
        /// </summary>
        ICommonDataService _commonDataService;

        /// <summary>
        /// The data service's caches are initialised here, at construction, so every list getter
        /// used by the methods below already has a list to return.
        /// </summary>
        public CommonService(IEventAggregator eventAggregator, ICommonDataService commonDataService)
        {
            _eventAggregator = eventAggregator;

            _commonDataService = commonDataService;

            //...Init cached data inside a data service...                      
            _commonDataService.InitCacheData(false);
        }

        #region sync danh mục đối tượng
        /// <summary>
        /// Replaces the object-type catalog with the server copy. TraTimTicketsAsync and
        /// NapDuLieusAsync use it to fill TenDoiTuong from MaPt.
        /// </summary>
        public Task GetListDoiTuongAsync()
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetListDMDoiTuongAsync(Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    // The same list instance is cleared and refilled rather than replaced, so code
                    // holding the reference sees the new contents.
                    var data = _commonDataService.getListDoiTuong();
                    data.Clear();
                    foreach (var item in response.Data)
                    {
                        data.Add(item);
                    }

                    _eventAggregator.GetEvent<FinishNapDanhMucDoiTuongEvent>().Publish(new BackGrndMsg("SUCCESS", "Nạp danh mục đối tượng thành công", null));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishNapDanhMucDoiTuongEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }

        #endregion


        #region sync danh mục loại chỗ
        /// <summary>
        /// Same pattern as the object-type catalog, for the seat-type catalog that supplies
        /// TenLoaiCho by LoaiCho code.
        /// </summary>
        public Task GetListLoaiChoAsync()
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetListDMLoaiChoAsync(Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    var data = _commonDataService.getListLoaiCho();
                    data.Clear();
                    foreach (var item in response.Data)
                    {
                        data.Add(item);
                    }

                    _eventAggregator.GetEvent<FinishNapDanhMucLoaiChoEvent>().Publish(new BackGrndMsg("SUCCESS", " Nạp danh mục loại chỗ thành công", null));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishNapDanhMucLoaiChoEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }

        public Task LoadHanhLy_ListGaAllAsync(KienHangTheoTauInput input)
        {
            return Task.Run(async () =>
            {
                // Unlike most methods here, this one publishes nothing on success or failure; its
                // only effect is on the cached station list.
                var response = await DatabaseApiAdapter.LoadHanhLy_ListAllGaAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                // An empty or failed response leaves the cached station list untouched and
                // publishes no event. The list is rebuilt only when the station count changed.
                if (response.StatusCode == 0 && response.Data != null && response.Data.data != null && response.Data.data.Count() > 0)
                {
                    var data = _commonDataService.getListGaHangHoa();

                    // Only the count is compared. For example, if 40 stations are cached and the
                    // server returns 40 different ones, the cache is left as it is.
                    if(data.Count != response.Data.data.Count())
                    {
                        data.Clear();
                        foreach (var item in response.Data.data)
                        {
                            // A station with a null GaID is stored with Id 0.
                            data.Add(new HanhTrinh()
                            {
                                Id = item.GaID ?? 0,
                                MaGa = item.MaGa,
                                Keyword = item.KeyWord,
                                TenGa = item.TenGa
                            });
                        }
                    }
                }
            });
        }

        #endregion


        #region Check update
        /// <summary>
        /// Returns the raw response with no event, so the caller must check StatusCode and Data
        /// itself.
        /// </summary>
        public Task<ResponseDetail<CheckVersionOutput>> CheckVersionAsync(CheckUpdateInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.CheckVersionAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                return response;
            });
        }

        #endregion


        #region Search
        /// <summary>
        /// Searches the local ticket cache first and asks the server only when the cache has no
        /// match for the keyword.
        /// </summary>
        public Task TraTimTicketsAsync(SearchTicketsInput input)
        {
            return Task.Run(async () =>
            {
                var param = new GetTicketsInput
                {
                    Keyword = input.Keyword
                };
                // The cache lookup uses only the keyword; other fields of the search input are
                // ignored on this path.
                var db = _commonDataService.getListTicketBySearch(param);

                if (db != null && db.Any())
                {
                    // Any cache hit ends the search, even if every hit has a status starting with
                    // "T" and the filtered payload is empty. Names are not filled on this path.
                    _eventAggregator.GetEvent<FinishTimKiemVeEvent>().Publish(new BackGrndMsg("SUCCESS", "Tìm kiếm vé thành công", db.Where(x => !x.Status.StartsWith("T"))));
                    return;
                }

                // Reached only when the cache returned null or nothing, so server results are
                // never mixed with cached ones.
                var response = await DatabaseApiAdapter.TraTimVeAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    // FILTER DATA - Filter out tickets whose status starts with "T"
                    response.Data = response.Data.Where(x => !x.Status.StartsWith("T"));
                    // Each ticket gets its names from the cached catalogs. With an empty catalog,
                    // or a code missing from it, the name is set to null rather than left
                    // unchanged.
                    foreach (var ticket in response.Data)
                    {
                        // Fill TenDoiTuong
                        var doiTuong = _commonDataService.getListDoiTuong().Where(x => x.MaPT == ticket.MaPt).FirstOrDefault();
                        ticket.TenDoiTuong = doiTuong == null ? null : doiTuong.TenPT;
                        // Fill TenLoaiCho
                        var loaiCho = _commonDataService.getListLoaiCho().Where(x => x.LoaiCho == ticket.LoaiCho).FirstOrDefault();
                        ticket.TenLoaiCho = loaiCho == null ? null : loaiCho.TenLoaiCho;
                    }

                    _eventAggregator.GetEvent<FinishTimKiemVeEvent>().Publish(new BackGrndMsg("SUCCESS", "Tìm kiếm vé thành công", response.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishTimKiemVeEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }

        #endregion


        #region upload log lịch sử soát vé
        /// <summary>
        /// Uploads validation logs. On success the matching pending logs move to the uploaded
        /// history and the history is saved. isList picks which of the two finish events is
        /// published.
        /// </summary>
        public Task LogLichSuSoatVeAsync(UploadValidationLogsInput input, bool isList)
        {
            return Task.Run(async () =>
            {
                // Sleep for UI Update - Show loading indicator
                await Task.Delay(DelayForUIUpdate);
                // The delay before this call only gives the UI time to show progress; the upload
                // itself does not depend on it.
                var response = await DatabaseApiAdapter.LogLichSuSoatVeAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                if (response.StatusCode == 0 && response.Data != null)
                {
                    foreach (var item in input.Data)
                    {
                        // Logs are matched by TicketId and only the first pending log per input
                        // item is moved. Two input items with the same TicketId therefore move two
                        // pending logs.
                        var validationLog = _commonDataService.getListLichSuSoatVeChuaUpload().Where(x => x.TicketId == item.TicketId).FirstOrDefault();
                        if (validationLog != null)
                        {
                            validationLog.Uploaded = true;
                            // The log is added to the history before it is removed from the
                            // pending list, so it is in at least one list at any moment.
                            _commonDataService.getListLichSuSoatVe().Add(validationLog);
                            _commonDataService.getListLichSuSoatVeChuaUpload().Remove(validationLog);
                        }
                    }
                    // Saved only on the success path; on failure nothing is moved and no save is
                    // made.
                    _commonDataService.SaveListLichSuSoatVe();

                    // Both branches carry the server's Data as payload. Only the event type
                    // differs, so single-check and list screens each hear only their own upload.
                    if (isList)
                    {
                        _eventAggregator.GetEvent<FinishLogListLichSuSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS", "Gửi dữ liệu soát vé thành công", response.Data));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS", "Gửi dữ liệu soát vé thành công", response.Data));
                    }
                }
                else
                {
                    // On failure the pending logs stay where they are, marked not uploaded, so a
                    // later upload can send them again.
                    foreach (var item in input.Data)
                    {
                        var validationLog = _commonDataService.getListLichSuSoatVeChuaUpload().Where(x => x.TicketId == item.TicketId).FirstOrDefault();
                        if (validationLog != null)
                        {
                            validationLog.Uploaded = false;
                        }
                    }
                    if (isList)
                    {
                        _eventAggregator.GetEvent<FinishLogListLichSuSoatVeEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                    }
                }
            });
        }

        #endregion

        #region get settings
        /// <summary>
        /// Passes the server settings to subscribers as the event payload and caches nothing here.
        /// </summary>
        public Task GetSettingsAsync()
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetSettingsAsync(Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    _eventAggregator.GetEvent<FinishGetSettingsEvent>().Publish(new BackGrndMsg("SUCCESS", "Lấy settings thành công", response.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetSettingsEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }
        #endregion

        #region Get suat an
        /// <summary>
        /// Refills the cached meal configuration. No event is published, so NapDuLieusAsync waits
        /// on the returned task instead.
        /// </summary>
        public Task GetCauHinhSuatAnByMacTauAsync(GetCauHinhSuatAnInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetCauHinhSuatAnByMacTauAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    var data = _commonDataService.getListCauHinhSuatAn();
                    data.Clear();
                    foreach (var item in response.Data)
                    {
                        data.Add(item);
                    }
                }
            });
        }
        #endregion



        #region Get mac tau by id ga
        /// <summary>
        /// Sends the list of trains for a station to subscribers as the event payload. Nothing is
        /// cached.
        /// </summary>
        public Task GetLoadDMMacTauByGaAsync(LoadDMMacTauByGaInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetMacTausByGaAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    _eventAggregator.GetEvent<FinishGetDSTauByGaEvent>().Publish(new BackGrndMsg("SUCCESS", "Lấy danh sách tàu theo ga thành công", response.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetDSTauByGaEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }
        #endregion


        #region Lấy danh sách log lịch sử soát vé
        /// <summary>
        /// Replaces the history list with the server's logs. A successful load publishes nothing;
        /// only a failure raises FinishLoadLichSuSoatVeEvent.
        /// </summary>
        public Task GetLichSuSoatVeAsync(GetValidationLogsInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetLichSuSoatVeAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    var data = _commonDataService.getListLichSuSoatVe();
                    data.Clear();
                    foreach (var item in response.Data)
                    {
                        // Server logs are marked uploaded so they are never confused with pending
                        // local validations.
                        item.Uploaded = true;
                        data.Add(item);
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishLoadLichSuSoatVeEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }
        #endregion


        #region Lấy danh sách log tất cả lịch sử soát vé
        /// <summary>
        /// Like GetLichSuSoatVeAsync but takes all logs for a key and also sets Method from the
        /// numeric CheckType.
        /// </summary>
        public Task GetLichSuSoatVeAllAsync(GetValidationLogsAllInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetLichSuSoatVeAllAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    var data = _commonDataService.getListLichSuSoatVe();
                    data.Clear();
                    foreach (var item in response.Data)
                    {
                        item.Uploaded = true;
                        // The cast maps CheckType to ValidatedMethod by number, so the two enums
                        // must keep matching values.
                        item.Method = (ValidatedMethod)item.CheckType;
                        data.Add(item);
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishLoadLichSuSoatVeAllEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }
        #endregion


        #region Get ds yêu cầu soát vé
        /// <summary>
        /// Sends the check-request list to subscribers. NapDuLieusAsync calls the adapter directly
        /// instead, so it can merge the requests into the cache.
        /// </summary>
        public Task GetDSYeuCauSoatVeAsync(GetTicketCheckInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetDSYeuCauSoatVeAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    _eventAggregator.GetEvent<FinishGetDSYeuCauSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS", "Load danh sách yêu cầu soát vé thành công", response.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetDSYeuCauSoatVeEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }
        #endregion


        #region nạp dữ liệu từ server
        /// <summary>
        /// Full data reload for the configured station or train. It replaces the ticket cache,
        /// refreshes meal configuration and validation history in parallel, and merges new check
        /// requests for train roles. It then stamps LastFetched and publishes the finish events.
        /// Any exception becomes an "ERROR" FinishNapDuLieuEvent with the exception text as
        /// payload.
        /// </summary>
        public Task NapDuLieusAsync()
        {
            return Task.Run(async () =>
            {
                try
                {
                    // A station staff member with no station, or a train chief with no train
                    // number, returns silently. No start message and no finish event are sent.
                    if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienGa && string.IsNullOrEmpty(_commonDataService.GetConfigData().MaGa))
                        return;
                    if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.TruongTau && string.IsNullOrEmpty(_commonDataService.GetConfigData().MacTau))
                        return;
                    // Sent through Xamarin MessagingCenter rather than the event aggregator.
                    // Listeners subscribe by this string key with CommonService as the sender
                    // type.
                    MessagingCenter.Send<CommonService, string>(this, "napdulieustart", null);

                    // Sleep for UI Update - Show loading indicator
                    await Task.Delay(DelayForUIUpdate);

                    ResponseDetail<TicketData2> response;
                    // A station staff member loads tickets by station. Every other role loads by
                    // train number and departure date.
                    if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienGa)
                        response = await DatabaseApiAdapter.GetTicketsByStationAsync(new GetTicketsByStationInput { MaGa = _commonDataService.GetConfigData().MaGa }, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                    else
                        response = await DatabaseApiAdapter.GetTicketsByTrainAsync(new GetTicketsByTrainInput { MacTau = _commonDataService.GetConfigData().MacTau, NgayXp = _commonDataService.GetConfigData().NgayXP }, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                    if (response.StatusCode == 0 && response.Data != null)
                    {
                        var data = _commonDataService.getListTicket();
                        // The ticket cache is cleared as soon as the call succeeds. If the inner
                        // Data list is null, the cache stays empty.
                        data.Clear();

                        if (response.Data.Data != null)
                        {
                            foreach (var item in response.Data.Data)
                            {
                                // Fill TenDoiTuong
                                var doiTuong = _commonDataService.getListDoiTuong().Where(x => x.MaPT == item.MaPt).FirstOrDefault();
                                // Names come from the catalogs already in memory. If they were
                                // never loaded, TenDoiTuong and TenLoaiCho stay null.
                                item.TenDoiTuong = doiTuong == null ? null : doiTuong.TenPT;
                                // Fill TenLoaiCho
                                var loaiCho = _commonDataService.getListLoaiCho().Where(x => x.LoaiCho == item.LoaiCho).FirstOrDefault();
                                item.TenLoaiCho = loaiCho == null ? null : loaiCho.TenLoaiCho;

                                data.Add(item);
                            }
                        }
                        // Started here but awaited only at the WhenAll below, so this call
                        // overlaps the request merge. The key is MacTau, then "@", then the
                        // departure date formatted yyyy-MM-dd.
                        Task cauHinhSuatAnTask = GetCauHinhSuatAnByMacTauAsync(new GetCauHinhSuatAnInput
                        {
                            trainKey_NgayXP = _commonDataService.GetConfigData().MacTau + "@" +
                            $"{_commonDataService.GetConfigData().NgayXP:yyyy-MM-dd}"
                        });
                        // Uses the same train-and-date key as the meal request, placed in
                        // ListTicketId. It also runs while the requests are merged.
                        Task lichSuSoatVeAllTask = GetLichSuSoatVeAllAsync(new GetValidationLogsAllInput
                        {
                            ListTicketId = _commonDataService.GetConfigData().MacTau + "@" +
                            $"{_commonDataService.GetConfigData().NgayXP:yyyy-MM-dd}"
                        });
                        // Only train chiefs and train crew staff merge check requests; station
                        // staff skip straight to the WhenAll.
                        if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.TruongTau || _commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienToTau)
                        {
                            // Lấy danh sách yêu cầu soát vé
                            var responseYeuCau = await DatabaseApiAdapter.GetDSYeuCauSoatVeAsync(new GetTicketCheckInput
                            {
                                MacTau = _commonDataService.GetConfigData().MacTau,
                                NgayXuatPhat = _commonDataService.GetConfigData().NgayXP,
                                Toa = "",
                            }, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                            // Holds the live cached request list. Its contents decide below
                            // whether a server request is new and whether the counter is reset.
                            var ticketCheckItemCurrents = _commonDataService.getListTicketCheck();
                            int checkCount = 0;
                            if (responseYeuCau.StatusCode == 0 && responseYeuCau.Data != null && responseYeuCau.Data.YeuCaus != null)
                            {
                                for (int i = 0; i < responseYeuCau.Data.YeuCaus.Count(); i++)
                                {
                                    bool isNotUpdate = false;
                                    // Requests are compared with Equals, so what counts as a
                                    // duplicate depends on how TicketCheckItem defines equality.
                                    TicketCheckItem yeuCaus = responseYeuCau.Data.YeuCaus.ToList()[i];
                                    for (int j = 0; j < ticketCheckItemCurrents.ToList().Count; j++)
                                    {
                                        TicketCheckItem yeuCauItem = ticketCheckItemCurrents.ToList()[j];
                                        if (yeuCaus.Equals(yeuCauItem))
                                        {
                                            isNotUpdate = true;
                                            break;
                                        }
                                    }
                                    // Only requests with no equal cached item are stored, and of
                                    // those only the ones with TrangThai 0 are counted. For
                                    // example, 3 server requests, one already cached and one new
                                    // with TrangThai 0, give checkCount 1.
                                    if (!isNotUpdate)
                                    {
                                        _commonDataService.UpdateTicketCheckItem(yeuCaus);
                                        if(yeuCaus.TrangThai == 0)
                                        {
                                            checkCount += 1;
                                        }
                                    }
                                }

                                // A positive count overwrites Yeucaumoi. With no new pending
                                // request, the counter is reset to 0 only when the cache holds no
                                // requests, and is otherwise kept.
                                if (checkCount > 0)
                                {
                                    _commonDataService.GetConfigData().Yeucaumoi = checkCount;
                                }
                                else if(!ticketCheckItemCurrents.Any())
                                {
                                    _commonDataService.GetConfigData().Yeucaumoi = 0;
                                }
                            }
                            else if(!ticketCheckItemCurrents.Any())
                            {
                                _commonDataService.GetConfigData().Yeucaumoi = 0;
                            }
                        }
                        // A fault in either background load surfaces here and is reported by the
                        // catch block as a failed reload.
                        await Task.WhenAll(cauHinhSuatAnTask, lichSuSoatVeAllTask);
                        // Set only after every step succeeded, so LastFetched marks the last
                        // complete reload.
                        _commonDataService.GetConfigData().LastFetched = DateTime.Now;
                        _eventAggregator.GetEvent<FinishNapDuLieuEvent>().Publish(new BackGrndMsg("SUCCESS", "Cập nhật dữ liệu thành công", null));
                        _eventAggregator.GetEvent<UpdateSoYeuCauMoiTextEvent>().Publish();
                    }
                    else
                    {
                        // The server message travels as the payload, while the message slot holds
                        // the fixed failure text.
                        _eventAggregator.GetEvent<FinishNapDuLieuEvent>().Publish(new BackGrndMsg("ERROR", "Cập nhật dữ liệu không thành công", response.Message));
                    }
                }
                catch (Exception ex)
                {
                    _eventAggregator.GetEvent<FinishNapDuLieuEvent>().Publish(new BackGrndMsg("ERROR", "Cập nhật dữ liệu không thành công", ex.Message));
                }
            });
        }
        #endregion

        /// <summary>
        /// Records a manual paper-document validation locally; no server call is made here. The log
        /// joins the pending list that LogLichSuSoatVeAsync uploads and clears.
        /// </summary>
        public Task MarkValidated(DMTicket ticket, string pictureUrl)
        {
            return Task.Run(() =>
            {
                // IsRequest is 1 when a picture URL is supplied and 0 when it is null.
                int request = (pictureUrl == null ? 0 : 1);
                // Station staff validate at a station; every other role counts as validating on
                // the train.
                ValidationLocation location = _commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienGa
                    ? ValidationLocation.Station
                    : ValidationLocation.Train;
                return Task.Run(() =>
                {
                    // The new log starts with Uploaded false. MaGa is filled only for station
                    // validations and is an empty string on the train.
                    _commonDataService.getListLichSuSoatVeChuaUpload().Add(new ValidationLog()
                    {
                        DeviceId = Settings.Current.DeviceID,
                        PictureUrl = pictureUrl,
                        Direction = MovingDirection.In,
                        Location = location,
                        QRCode = ticket.GetQRCode(),
                        ThoiGianSoat = DateTime.Now,
                        UserName = Settings.Current.UserName,
                        Method = ValidatedMethod.DirectKey,
                        CheckType = CheckType.GiayTo,
                        TicketId = ticket.TicketId,
                        IsRequest = request,
                        Uploaded = false,
                        MaGa = location == ValidationLocation.Station ? _commonDataService.GetConfigData().MaGa : String.Empty
                    });

                    // Both finish events are raised so both the single-check and the list screens
                    // refresh after a local validation.
                    _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS", "Gửi dữ liệu soát vé thành công", null));
                    _eventAggregator.GetEvent<FinishLogListLichSuSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS", "Xác nhận soát vé thành công", null));
                });
            });
        }

        /// <summary>
        /// Sets the seat-map and list icons from the ticket's passenger category. Predicates are
        /// checked in a fixed order, so a ticket matching several categories gets the first one's
        /// icons.
        /// </summary>
        public void GetIconDoiTuong(DMTicket ticket)
        {
            if (ticket.IsSenior())
            {
                ticket.IconDoiTuongToaXe = "icon_toa_nguoi_gia";
                ticket.IconDoiTuongList = "icon_user_nguoi_gia";
            }
            else if (ticket.IsJunior())
            {
                ticket.IconDoiTuongToaXe = "icon_toa_tre_con";
                ticket.IconDoiTuongList = "icon_user_tre_con";
            }
            else if (ticket.IsStudent())
            {
                ticket.IconDoiTuongToaXe = "icon_toa_sinh_vien";
                ticket.IconDoiTuongList = "icon_user_sinh_vien";
            }
            else if (ticket.IsDisability())
            {
                ticket.IconDoiTuongToaXe = "icon_toa_nguoi_khuyet_tat";
                ticket.IconDoiTuongList = "icon_user_nguoi_khuyet_tat";
            }
            else if (ticket.IsPELROVIOStaff())
            {
                ticket.IconDoiTuongToaXe = "icon_toa_dong_nghiep";
                ticket.IconDoiTuongList = "icon_user_dong_nghiep";
            }
            else if (ticket.IsStar())
            {
                ticket.IconDoiTuongToaXe = "icon_star";
                ticket.IconDoiTuongList = "icon_star";
            }
            else if (ticket.IsOthers())
            {
                ticket.IconDoiTuongToaXe = "icon_other";
                ticket.IconDoiTuongList = "icon_other";
            }
            else
            {
                // The fallback sets only the list icon; IconDoiTuongToaXe keeps whatever value it
                // had before.
                ticket.IconDoiTuongList = "icon_user_binh_thuong";
            }
        }

        /// <summary>
        /// BackgroundImg holds an image name for sleeper coaches and a hex colour for seat coaches.
        /// Choosing between them depends on the caller passing the CheckToaXeGiuongNam result.
        /// </summary>
        public void GetIconBackGround(DMTicket ticket, bool isToaGiuongNam)
        {
            //Chưa bán
            if (ticket.GiaVe == -1)
            {
                // A price of -1 marks an unsold place. Any other price is treated as sold and then
                // split by IsTicketValidated.
                ticket.BackgroundImg = isToaGiuongNam ? "icon_giuong_nam_off" : "#D8D8D8";
            }
            else
            {
                if (ticket.IsTicketValidated)
                { 
                    //Đã soát
                    ticket.BackgroundImg = isToaGiuongNam ? "icon_giuong_nam_on_validated" : "#0EEAFF";
                }
                else
                {
                    //Đang bán
                    ticket.BackgroundImg = isToaGiuongNam ? "icon_giuong_nam_on" : "#DF5327";
                }
            }
        }

        #region Phân công việc
        /// <summary>
        /// Lấy list công việc
        /// </summary>
        /// <returns></returns>
        public Task GetListCongViecAsync()
        {
            // Refills the cached job catalog in place and announces the result with
            // FinishNapDanhMucCongViecEvent.
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetListDMCongViecAsync(Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    var data = _commonDataService.getListCongViec();
                    data.Clear();
                    foreach (var item in response.Data)
                    {
                        data.Add(item);
                    }

                    _eventAggregator.GetEvent<FinishNapDanhMucCongViecEvent>().Publish(new BackGrndMsg("SUCCESS", "Nạp danh mục công việc thành công", null));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishNapDanhMucCongViecEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }


        /// <summary>
        /// Lấy DS nhân viên đã phân việc
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public Task GetDSNhanVienPhanViecByMacTauNgayXPAsync(GetDSNhanVienPhanViecByMacTauNgayXPInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.GetDSNhanVienPhanViecByMacTauNgayXPAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                if (response.StatusCode == 0 && response.Data != null)
                {
                    // On success the message text is empty and the staff list is the payload.
                    _eventAggregator.GetEvent<FinishGetDSNhanVienPhanCongEvent>().Publish(new BackGrndMsg("SUCCESS", "", response.Data));


                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetDSNhanVienPhanCongEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }

        /// <summary>
        /// Lấy phân công việc hiện tại
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PhanCongLamViecTrenTau> GetPhanCongLamViecAsync(GetDSNhanVienPhanViecByMacTauNgayXPInput input)
        {
            // Runs on the caller's context without Task.Run and returns the assignment directly.
            // It returns null on any unsuccessful response instead of publishing an event.
            var response = await DatabaseApiAdapter.GetPhanCongLamViecAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

            if (response.StatusCode == 0 && response.Data != null)
            {
                return response.Data;
            }
            return null;
        }

        /// <summary>
        /// Phân công việc - tắc tàu
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public Task PhanCongViecTuTruongTauAsync(PhanCongViecTuTruongTauInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.PhanCongViecTuTruongTauAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);

                // Success here means StatusCode 0 and a positive Data value; the Data value is
                // passed on as the payload.
                if (response.StatusCode == 0 && response.Data>0)
                {
                    _eventAggregator.GetEvent<FinishPhanCongLamViecEvent>().Publish(new BackGrndMsg("SUCCESS", "", response.Data));
                   
                }
                else
                {
                    _eventAggregator.GetEvent<FinishPhanCongLamViecEvent>().Publish(new BackGrndMsg("ERROR", response.Message, null));
                }
            });
        }

        #endregion


        #region check toa xe giuong
        /// <summary>
        /// Returns true only for the sleeper coach categories listed. Seat categories and any
        /// unlisted category return false.
        /// </summary>
        public bool CheckToaXeGiuongNam(string toaxe)
        {
            var category = toaxe.GetCoachCategory();
            switch (category)
            {
                case ToaXeExtensions.CoachCategory.ChairHardCode:
                case ToaXeExtensions.CoachCategory.ChairHardBr124Code:
                case ToaXeExtensions.CoachCategory.ChairHardBr104Code:
                case ToaXeExtensions.CoachCategory.ChairHardC70Code:
                case ToaXeExtensions.CoachCategory.ChairSoftCode:
                case ToaXeExtensions.CoachCategory.ChairHardNCKCCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA2TCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA2T80LCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA2T84LCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA2T108Code:
                case ToaXeExtensions.CoachCategory.ChairSoftA2THLCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA2TTLCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA44LCode:
                case ToaXeExtensions.CoachCategory.ChairSoftCDCode:
                    return false;
                case ToaXeExtensions.CoachCategory.Bed4Code:
                case ToaXeExtensions.CoachCategory.Bed20Code:
                case ToaXeExtensions.CoachCategory.Bed22LCode:
                case ToaXeExtensions.CoachCategory.Bed22LGCode:
                case ToaXeExtensions.CoachCategory.Bed24L2VCode:
                case ToaXeExtensions.CoachCategory.Bed6Code:
                case ToaXeExtensions.CoachCategory.Bed6BDCode:
                    return true;
                // An unrecognised category falls through to the final false, so it is treated as a
                // seat coach.
                default:
                    break;
            }
            return false;
        }
        #endregion


        /// <summary>
        /// Looks up a supplementary ticket by id and sends it to subscribers.
        /// </summary>
        public Task GetVeBSByIDAsync(GetVeBSByIDInput input)
        {
            return Task.Run(async () => {
                var response = await DatabaseApiAdapter.GetVeBSByIDAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                if (response.StatusCode == 0 && response.Data != null)
                {
                    // The success message type is "Finish_GetVeBSByIDAsync", not "SUCCESS", so
                    // subscribers must test for this string.
                    _eventAggregator.GetEvent<FinishGetVeBoSungByIDEvent>().Publish(
                        new BackGrndMsg(@"Finish_GetVeBSByIDAsync", "Tra cứu vé bổ sung bởi id thành công", response.Data));
                }
                else
                {
                    // The server's message is passed as the payload here, while the text slot
                    // holds a fixed error message.
                    _eventAggregator.GetEvent<FinishGetVeBoSungByIDEvent>().Publish(new BackGrndMsg("ERROR", "Tra cứu vé bổ sung bởi id lỗi!", response.Message));
                }
            });
        }
    }
}
