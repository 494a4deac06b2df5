using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Infra.Common.DTO;
using System.Threading.Tasks;

namespace AppSoatVe.SoatVe.Services
{
    /// <summary>
    /// Giao diện của dịch vụ sán soát vé.
    /// </summary>
    public interface ISoatVeService
    {
        /// <summary>
        /// sán soát vé.
        /// </summary>
        /// <param name="input">Dữ liệu đầu vào.</param>
        /// <returns>Tham chiếu đến công việc.</returns>
        Task SoatVeAsync(ValidateTicketInput input);
        /// <summary>
        /// load hành trinh theo tau
        /// </summary>
        /// <returns>Tham chiếu đến công việc.</returns>
        /// <param name="input">Input.</param>
        Task LoadHanhTrinhAsync(GetHanhTrinhInput input);

        /// <summary>
        /// load toa xe.
        /// </summary>
        /// <param name="input">Dữ liệu đầu vào.</param>
        /// <returns>Tham chiếu đến công việc.</returns>
        Task LoadToaXeByTrainAsync(LoadToaXeByTrainInput input);
        /// <summary>
        /// Validates the ticket.
        /// </summary>
        /// <returns>The ticket.</returns>
        /// <param name="qrCode">Q r code.</param>
        Task<ResponseDetail<ValidateTicketOutput>> ValidateTicket(string qrCode);
        /// <summary>
        /// check-in soát vé.
        /// </summary>
        /// <returns>Tham chiếu đến công việc.</returns>
        /// <param name="input">Input.</param>
        Task CheckInSoatVeAsync(PhanCongLamViecTrenTau input);

        /// <summary>
        /// load danh sách tau
        /// </summary>
        /// <returns>The hanh ly_ list ga xuong.</returns>
        /// <param name="input">Input.</param>
        Task LoadHanhLy_ListGaXuongTheoTauAsync(KienHangTheoTauInput input);
        /// <summary>
        /// Load hanh ly ds xe theo tau
        /// </summary>
        /// <returns>The hanh ly_ list xe.</returns>
        /// <param name="input">Input.</param>
        Task LoadHanhLy_ListXeTheoTauAsync(KienHangTheoTauInput input);
        /// <summary>
        /// Load kien hang theo tau
        /// </summary>
        /// <returns>The hanh ly_ kien hang.</returns>
        /// <param name="input">Input.</param>
        Task LoadHanhLy_KienHangTheoTauAsync(KienHangTheoTauInput input);
        /// <summary>
        /// Load danh sách tàu hành lý
        /// </summary>
        /// <returns>The DST au hanh ly.</returns>
        /// <param name="input">Input.</param>
        Task LoadDSTauHanhLyAsync(KienHangInput input);

        /// <summary>
        /// Sends the bar code.
        /// </summary>
        /// <returns>The bar code.</returns>
        /// <param name="Code">Code.</param>
        Task SendBarCode(BarCode Code);

        /// <summary>
        /// Hanh ly _ refuse kien hang mobile.
        /// </summary>
        /// <returns>The ly _ refuse kien hang mobile async.</returns>
        /// <param name="input">Input.</param>
        Task HanhLy_RefuseKienHangMobileAsync(KienHangMobileInput input);

        #region Đơn hàng theo tàu - Hàng lẻ
        /// <summary>
        /// Load hang le_ don hang theo tau.
        /// </summary>
        /// <returns>The le_ don hang theo tau async.</returns>
        /// <param name="input">Input.</param>
        Task LoadHangLe_DonHangTheoTauAsync(DonHangTheoTauInput input);

        /// <summary>
        /// Hangs the le_ refuse don hang mobile async.
        /// </summary>
        /// <returns>The le_ refuse don hang mobile async.</returns>
        /// <param name="input">Input.</param>
        Task HangLe_RefuseDonHangMobileAsync(RefuseDonHangTheoTauInput input);

        /// <summary>
        /// Load Tất cả ga --> Tác nghiệp
        /// </summary>
        /// <returns>The hang le_ list all ga tac nghiep async.</returns>
        Task LoadHangLe_ListAllGaTacNghiepAsync();
        #endregion

    }
}
