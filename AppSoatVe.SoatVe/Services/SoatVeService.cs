/*
 * Wraps each DatabaseApiAdapter call in Task.Run and passes the stored user name and access token.
 * Most of the loads publish their outcome through Publish on their own Finish event, and the
 * returned Task only tells the caller that the work has ended. SoatVeAsync and CheckInSoatVeAsync
 * publish nothing. ValidateTicket hands its answer back directly. SendBarCode updates the label it
 * is given, then publishes the label itself.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Adapter;
using AppSoatVe.SoatVe.Events;
using Infra.Common.Config;
using Infra.Common.DTO;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Prism.Events;
using System.Threading.Tasks;

namespace AppSoatVe.SoatVe.Services
{
    /// <summary>
    /// The calls of the ticket-check, luggage and parcel servers. As in CommonService, each runs on
    /// the thread pool as the signed-in user and reports through an event: "SUCCESS" with the
    /// answer as Data when StatusCode is 0 and Data is set, else "ERROR" with the message.
    /// </summary>
    public class SoatVeService : ISoatVeService
    {
        /// <summary>
        /// Every Finish event, and FinishCheckHanhLyEvent, is published through this aggregator.
        /// </summary>
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Supplies the configuration that ValidateTicket reads for the train and coach.
        /// </summary>
        ICommonDataService _commonDataService;

        public SoatVeService(IEventAggregator eventAggregator, ICommonDataService commonDataService)
        {
            _eventAggregator = eventAggregator;
            _commonDataService = commonDataService;
        }

        /// <summary>
        /// Publishes the outcome of a call on TEvent.
        /// </summary>
        private void Publish<TEvent>(int statusCode, string message, object data) where TEvent : PubSubEvent<BackGrndMsg>, new()
        {
            // Status 0 with null Data still counts as ERROR. For example, (0, "OK", list)
            // publishes SUCCESS with the list, while (0, "OK", null) and (5, "msg", list) both
            // publish ERROR. An ERROR message never carries the data, only Message.
            if (statusCode == 0 && data != null)
            {
                _eventAggregator.GetEvent<TEvent>().Publish(new BackGrndMsg("SUCCESS", message, data));
            }
            else
            {
                _eventAggregator.GetEvent<TEvent>().Publish(new BackGrndMsg("ERROR", message, null));
            }
        }

        public Task SoatVeAsync(ValidateTicketInput input)
        {
            // Publishes nothing. The adapter's answer becomes the result of the Task.Run task, but
            // it is returned as a plain Task, so callers see only completion or failure.
            return Task.Run(() => DatabaseApiAdapter.SoatVeAsync(input, Settings.Current.UserName, Settings.Current.AccessToken));
        }

        public Task LoadHanhTrinhAsync(GetHanhTrinhInput input)
        {
            return Task.Run(async () =>
            {
                // ConfigureAwait(false) keeps the rest on the thread pool, so Publish runs off the
                // UI thread; subscribers choose their thread through ThreadOption.
                var response = await DatabaseApiAdapter.LoadHanhTrinhAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishLoadHanhTrinhEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        /// <summary>
        /// The event carries the coach list itself, not its wrapper.
        /// </summary>
        public Task LoadToaXeByTrainAsync(LoadToaXeByTrainInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.LoadToaXeByTrainAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                // If the outer Data is null, Data?.Data is null too, and Publish reports ERROR.
                Publish<FinishLoadToaXeByTrainEvent>(response.StatusCode, response.Message, response.Data?.Data);
            });
        }

        /// <summary>
        /// Asks the server about a scanned code, for the train run and coach the checker works on;
        /// the answer is returned, not published.
        /// </summary>
        public Task<ResponseDetail<ValidateTicketOutput>> ValidateTicket(string qrCode)
        {
            return Task.Run(async () =>
            {
                // The configuration is read at call time, so the train, departure date and coach
                // are whatever is stored when the code is checked.
                var config = _commonDataService.GetConfigData();
                var input = new ValidateTicketInput
                {
                    QRCode = qrCode,
                    MacTau = config.MacTau,
                    NgayXP = config.NgayXP,
                    ToaSo = config.ToaXeHienTai
                };
                // Unlike the load methods, the answer is not checked here: a caller must test
                // StatusCode and Data itself.
                return await DatabaseApiAdapter.SoatVeAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
            });
        }

        public Task CheckInSoatVeAsync(PhanCongLamViecTrenTau input)
        {
            // Publishes nothing; the adapter's answer is not examined.
            return Task.Run(() => DatabaseApiAdapter.CheckInSoatVeAsync(input, Settings.Current.UserName, Settings.Current.AccessToken));
        }

        public Task LoadHanhLy_ListGaXuongTheoTauAsync(KienHangTheoTauInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.LoadHanhLy_ListGaXuongTheoTauAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishLoadHanhLy_ListGaXuongTheoTauEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        public Task LoadHanhLy_ListXeTheoTauAsync(KienHangTheoTauInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.LoadHanhLy_ListXeTheoTauAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishLoadHanhLy_ListXeTheoTauEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        public Task LoadHanhLy_KienHangTheoTauAsync(KienHangTheoTauInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.LoadHanhLy_KienHangTheoTauAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishLoadHanhLy_KienHangTheoTauEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        public Task LoadDSTauHanhLyAsync(KienHangInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.LoadDSTauHanhLyAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishLoadDSTauHanhLyEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        /// <summary>
        /// Sends one scanned label, marks it Sent or ErrorSending, and publishes
        /// FinishCheckHanhLyEvent so that the next waiting label is sent.
        /// </summary>
        public Task SendBarCode(BarCode Code)
        {
            return Task.Run(async () =>
            {
                // The user name goes both into the body and into the adapter call. The API key is
                // MD5-hashed on every call before it is sent.
                var input = new KienHangMobileInput
                {
                    LoaiTN = Code.Loai,
                    Username = Settings.Current.UserName,
                    KienHangID = Code.KienHangID,
                    ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy),
                    TauID = Code.TauID,
                    GaID = Code.GaID
                };
                var response = await DatabaseApiAdapter.SubmitBarCode(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                // Uses the same success rule as Publish: status 0 and non-null Data.
                bool sent = response.StatusCode == 0 && response.Data != null;
                Code.StatusUpload = sent ? BarCodeStatus.Sent : BarCodeStatus.ErrorSending;
                // Called after StatusUpload is set, so anything it notifies sees the new status.
                Code.RaiseObjChange();
                // Unlike Publish, the label itself travels as data on ERROR as well, so the
                // subscriber knows which label failed.
                _eventAggregator.GetEvent<FinishCheckHanhLyEvent>().Publish(new BackGrndMsg(sent ? "SUCCESS" : "ERROR", response.Message, Code));
            });
        }

        public Task HanhLy_RefuseKienHangMobileAsync(KienHangMobileInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.HanhLy_RefuseKienHangMobile(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishHanhLy_RefuseKienHangEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        public Task LoadHangLe_DonHangTheoTauAsync(DonHangTheoTauInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.LoadHangLe_DonHangTheoTauAsync(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishLoadHangLe_DonHangTheoTauEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        public Task HangLe_RefuseDonHangMobileAsync(RefuseDonHangTheoTauInput input)
        {
            return Task.Run(async () =>
            {
                var response = await DatabaseApiAdapter.HangLe_RefuseDonHangMobile(input, Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishHangLe_RefuseDonHangEvent>(response.StatusCode, response.Message, response.Data);
            });
        }

        public Task LoadHangLe_ListAllGaTacNghiepAsync()
        {
            return Task.Run(async () =>
            {
                // This call takes no input; only the user name and token are sent.
                var response = await DatabaseApiAdapter.LoadHangLe_ListGaAllTacNghiepAsync(Settings.Current.UserName, Settings.Current.AccessToken).ConfigureAwait(false);
                Publish<FinishLoadHangLe_ListGaAllEvent>(response.StatusCode, response.Message, response.Data);
            });
        }
    }
}
