using System;
using System.Collections.Generic;
using Infra.Common.Adapter;
using Infra.Common.Config;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Dto;
using System.Threading.Tasks;
using Infra.Common.DTO;

namespace AppSoatVe.SoatVe.Adapter
{
    /// <summary>
    /// Lớp adapter.
    /// </summary>
    public static class DatabaseApiAdapter
    {
        /// <summary>
        /// Sán soát vé
        /// </summary>
        /// <returns></returns>
        public static Task<ResponseDetail<ValidateTicketOutput>> SoatVeAsync(ValidateTicketInput input, string userName, string access_token = "")
        {
            // Every request gets a fresh GUID in "N" form (32 hex digits, no dashes), so two scans
            // of the same ticket still carry distinct request ids.
            return DBApiAdapterBase.MakeRequest1<ValidateTicketOutput>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/SoatVe", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Load hành trình
        /// </summary>
        /// <returns></returns>
        public static Task<ResponseDetail<IEnumerable<HanhTrinh>>> LoadHanhTrinhAsync(GetHanhTrinhInput input, string userName, string access_token = "")
        {
            // Trip loading goes to the same SoatVe_api base as ticket checking, so both follow the
            // same configured host.
            return DBApiAdapterBase.MakeRequest1<IEnumerable<HanhTrinh>>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/LoadHanhTrinh", input,access_token, userName, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Load toa xe
        /// </summary>
        /// <returns></returns>
        public static Task<ResponseDetail<LoadToaXeByTrain>> LoadToaXeByTrainAsync(LoadToaXeByTrainInput input, string userName, string access_token = "")
        {
            // The result is a single LoadToaXeByTrain object rather than a list, unlike the trip
            // call.
            return DBApiAdapterBase.MakeRequest1<LoadToaXeByTrain>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/LoadToaXeByTrain", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Check-in soát vé
        /// </summary>
        /// <returns></returns>
        public static Task<ResponseDetail<CheckInSoatVeOutput>> CheckInSoatVeAsync(PhanCongLamViecTrenTau input, string userName, string access_token = "")
        {
            // The input is the crew work assignment itself; check-in posts it unchanged with a new
            // request id.
            return DBApiAdapterBase.MakeRequest1<CheckInSoatVeOutput>(RestfulApiMethod.Post, Configuration.SoatVe_api,
                "api/CheckTicket/CheckInSoatVe", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Load danh sách tàu hành lý
        /// </summary>
        /// <returns></returns>
        /// <param name="input">Input.</param>
        public static Task<ResponseDetail<IEnumerable<ThongTinTauItem>>> LoadDSTauHanhLyAsync(KienHangInput input, string userName, string access_token = "")
        {
            // Luggage calls switch to Soat_HanhLy_api, and their routes carry a "service/" prefix
            // that the ticket routes lack.
            return DBApiAdapterBase.MakeRequest1<IEnumerable<ThongTinTauItem>>(RestfulApiMethod.Post, Configuration.Soat_HanhLy_api,
                "service/api/HanhLy/ListDanhSachTau", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Load hanh ly_ kien hang theo tau
        /// </summary>
        /// <returns>The hanh ly_ kien hang theo tau async.</returns>
        /// <param name="input">Input.</param>
        public static Task<ResponseDetail<KienHangTheoTauOutput>> LoadHanhLy_KienHangTheoTauAsync(KienHangTheoTauInput input, string userName, string access_token = "")
        {
            // The parcel, car and station lookups all take the same KienHangTheoTauInput, so one
            // filter object can drive all three screens.
            return DBApiAdapterBase.MakeRequest1<KienHangTheoTauOutput>(RestfulApiMethod.Post, Configuration.Soat_HanhLy_api,
                "service/api/HanhLy/HanhLy_KienHangTheoTauMobile", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Load ds xe theo tau
        /// </summary>
        /// <returns>The hanh ly_ list xe theo tau async.</returns>
        /// <param name="input">Input.</param>
        public static Task<ResponseDetail<ListXeTheoTauOutput>> LoadHanhLy_ListXeTheoTauAsync(KienHangTheoTauInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<ListXeTheoTauOutput>(RestfulApiMethod.Post, Configuration.Soat_HanhLy_api,
                "service/api/HanhLy/HanhLy_ListXeByTau", input, access_token , userName, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Load ds ga theo tau
        /// </summary>
        /// <returns>The hanh ly_ list xe theo tau async.</returns>
        /// <param name="input">Input.</param>
        public static Task<ResponseDetail<ListGaXuongTheoTauOutput>> LoadHanhLy_ListGaXuongTheoTauAsync(KienHangTheoTauInput input, string userName, string access_token = "")
        {
            // Only the station list is requested here; the mobile station item type used by
            // GetAllGaMobile is a different shape.
            return DBApiAdapterBase.MakeRequest1<ListGaXuongTheoTauOutput>(RestfulApiMethod.Post, Configuration.Soat_HanhLy_api,
                "service/api/HanhLy/HanhLy_ListGaByTau", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Submits the bar code async.
        /// </summary>
        /// <returns>The bar code async.</returns>
        public static Task<ResponseDetail<SoHangDiResult>> SubmitBarCode(KienHangMobileInput data, string userName, string access_token = "")
        {
            // Submitting a scanned code and refusing a parcel share the input type and the
            // SoHangDiResult output; only the route differs, so swapping routes would still
            // compile.
            return DBApiAdapterBase.MakeRequest1<SoHangDiResult>(RestfulApiMethod.Post, Configuration.Soat_HanhLy_api,
                "service/api/HanhLy/HanhLy_CheckHangMobile", data, access_token, userName, Guid.NewGuid().ToString("N"));

        }
        /// <summary>
        /// Hanhlies the refuse kien hang mobile async.
        /// </summary>
        /// <returns>The refuse kien hang mobile async.</returns>
        /// <param name="data">Data.</param>
        public static Task<ResponseDetail<SoHangDiResult>> HanhLy_RefuseKienHangMobile(KienHangMobileInput data, string userName, string access_token = "")
        {
            // The refuse route is a separate POST, so a refused item is not checked in by this
            // call.
            return DBApiAdapterBase.MakeRequest1<SoHangDiResult>(RestfulApiMethod.Post, Configuration.Soat_HanhLy_api,
                "service/api/HanhLy/HanhLy_RefuseKienHangMobile", data, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        #region Đơn hàng theo tàu- Hàng lẻ

        /// <summary>
        /// Load don hang theo tau
        /// </summary>
        /// <returns>The don hang theo tau async.</returns>
        /// <param name="input">Input.</param>
        public static Task<ResponseDetail<DonHangTheoTauOutput>> LoadHangLe_DonHangTheoTauAsync(DonHangTheoTauInput input, string userName, string access_token = "")
        {
            // Order calls use a third base, Soat_HangLe_api, under the Partner route rather than
            // HanhLy.
            return DBApiAdapterBase.MakeRequest1<DonHangTheoTauOutput>(RestfulApiMethod.Post, Configuration.Soat_HangLe_api,
                "service/api/Partner/HanhLy_DonHangTheoTau", input, access_token , userName, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Refuses the don hang mobile async.
        /// </summary>
        /// <returns>The don hang mobile async.</returns>
        /// <param name="data">Data.</param>
        public static Task<ResponseDetail<DonHangTheoTauResult>> HangLe_RefuseDonHangMobile(RefuseDonHangTheoTauInput data, string userName, string access_token = "")
        {
            // Refusal takes its own RefuseDonHangTheoTauInput, not the order query input.
            return DBApiAdapterBase.MakeRequest1<DonHangTheoTauResult>(RestfulApiMethod.Post, Configuration.Soat_HangLe_api,
                "service/api/Partner/HanhLy_RefuseDonHang", data, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Load Tất cả ga --> Tác nghiệp
        /// </summary>
        /// <returns>The hang le list ga tac nghiep async.</returns>
        public static Task<ResponseDetail<IEnumerable<ListGaXuongByTauMobileItem>>> LoadHangLe_ListGaAllTacNghiepAsync( string userName, string access_token = "")
        {
            // This call sends a null body; the server-side list is not filtered by train. The user
            // name and token still identify the caller.
            return DBApiAdapterBase.MakeRequest1<IEnumerable<ListGaXuongByTauMobileItem>>(RestfulApiMethod.Post, Configuration.Soat_HangLe_api,
                "service/api/Partner/GetAllGaMobile", null, access_token, userName, Guid.NewGuid().ToString("N"));
        }
        #endregion
    }
}
