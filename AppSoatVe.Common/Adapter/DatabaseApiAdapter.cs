using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AppSoatVe.Common.Adapter
{
    /// <summary>
    /// Calls of the common services. Each posts its input as JSON with the user name and the raw
    /// token and reads the answer straight into the result type, with a fresh request id.
    /// </summary>
    public static class DatabaseApiAdapter
    {
        /// <summary>
        /// Passenger types.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<DMDoiTuong>>> GetListDMDoiTuongAsync(string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<DMDoiTuong>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetListDMDoiTuong", null, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Seat types.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<DMLoaiCho>>> GetListDMLoaiChoAsync(string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<DMLoaiCho>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetListDMLoaiCho", null, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Tasks that crew on board can be given.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<DMCongViec>>> GetListDMCongViecAsync(string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<DMCongViec>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetListDMCongViec", null, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Stations of the luggage service.
        /// </summary>
        public static Task<ResponseDetail<ListGaXuongTheoTauOutput>> LoadHanhLy_ListAllGaAsync(KienHangTheoTauInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<ListGaXuongTheoTauOutput>(RestfulApiMethod.Post, Configuration.Soat_HanhLy_api,
                "service/api/HanhLy/HanhLy_ListAllGa", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Version check.
        /// </summary>
        public static Task<ResponseDetail<CheckVersionOutput>> CheckVersionAsync(CheckUpdateInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<CheckVersionOutput>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/CheckVersion", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Tickets matching a ticket id, booking code or identity number.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<DMTicket>>> TraTimVeAsync(SearchTicketsInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<DMTicket>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/TraTimVe", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Uploads validation logs.
        /// </summary>
        public static Task<ResponseDetail<UploadValidationLog>> LogLichSuSoatVeAsync(UploadValidationLogsInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UploadValidationLog>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/LogLichSuSoatVe", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Common settings.
        /// </summary>
        public static Task<ResponseDetail<object>> GetSettingsAsync(string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<object>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetSettings", null, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Meal settings of a train on a day.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<CauHinhSuatAn>>> GetCauHinhSuatAnByMacTauAsync(GetCauHinhSuatAnInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<CauHinhSuatAn>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetCauHinhSuatAnByMacTau", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Trains that call at a station on a day.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<DMTau>>> GetMacTausByGaAsync(LoadDMMacTauByGaInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<DMTau>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/LoadDMMacTauByGa", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Validation logs the user uploaded.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<ValidationLog>>> GetLichSuSoatVeAsync(GetValidationLogsInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<ValidationLog>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetLichSuSoatVe", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Validation logs of a train's tickets on a day.
        /// </summary>
        public static Task<ResponseDetail<IEnumerable<ValidationLog>>> GetLichSuSoatVeAllAsync(GetValidationLogsAllInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<IEnumerable<ValidationLog>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetLichSuSoatVeAll", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Check requests of a train on a day.
        /// </summary>
        public static Task<ResponseDetail<GetTicketCheckOutput>> GetDSYeuCauSoatVeAsync(GetTicketCheckInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<GetTicketCheckOutput>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetDSYeuCauSoatVe", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Tickets leaving a station today.
        /// </summary>
        public static Task<ResponseDetail<TicketData2>> GetTicketsByStationAsync(GetTicketsByStationInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<TicketData2>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetTicketsByStation", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Tickets of a train on a day.
        /// </summary>
        public static Task<ResponseDetail<TicketData2>> GetTicketsByTrainAsync(GetTicketsByTrainInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<TicketData2>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetTicketsByTrain", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Crew of a train on a day with their tasks.
        /// </summary>
        public static Task<ResponseDetail<GetListPhanCongViecByMacTauNgayXPOutput>> GetDSNhanVienPhanViecByMacTauNgayXPAsync(GetDSNhanVienPhanViecByMacTauNgayXPInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<GetListPhanCongViecByMacTauNgayXPOutput>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetDSNhanVienPhanViecByMacTauNgayXP", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The user's own task on a train and day.
        /// </summary>
        public static Task<ResponseDetail<PhanCongLamViecTrenTau>> GetPhanCongLamViecAsync(GetDSNhanVienPhanViecByMacTauNgayXPInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<PhanCongLamViecTrenTau>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetPhanCongLamViec", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The train chief's task assignment; answers how many crew were updated.
        /// </summary>
        public static Task<ResponseDetail<int>> PhanCongViecTuTruongTauAsync(PhanCongViecTuTruongTauInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<int>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/PhanCongViecTuTruongTau", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// A supplementary fare receipt by id.
        /// </summary>
        public static Task<ResponseDetail<GetVeBSByIDOutput>> GetVeBSByIDAsync(GetVeBSByIDInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<GetVeBSByIDOutput>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/GetVeBSByID", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }
    }
}
