/*
 * Declares the asynchronous operations of a service that loads catalogue lists, searches tickets,
 * reads and uploads validation logs, fetches settings, crew assignments and luggage data, and
 * checks app versions. Most methods return a bare Task, so loaded data does not come back through
 * the return value.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Infra.Common.DTO;
using System.Threading.Tasks;

namespace AppSoatVe.Common.Services
{
    public interface ICommonService
    {
        Task GetListLoaiChoAsync();

        Task GetListDoiTuongAsync();

        Task TraTimTicketsAsync(SearchTicketsInput input);

        Task GetDSYeuCauSoatVeAsync(GetTicketCheckInput input);

        Task GetCauHinhSuatAnByMacTauAsync(GetCauHinhSuatAnInput input);

        /// <summary>
        /// isList defaults to false when omitted.
        /// </summary>
        Task LogLichSuSoatVeAsync(UploadValidationLogsInput input, bool isList = false);

        Task GetSettingsAsync();

        Task GetLichSuSoatVeAsync(GetValidationLogsInput input);

        Task GetLichSuSoatVeAllAsync(GetValidationLogsAllInput input);

        Task GetLoadDMMacTauByGaAsync(LoadDMMacTauByGaInput input);

        Task NapDuLieusAsync();

        Task MarkValidated(DMTicket ticket, string Picture);
        Task GetListCongViecAsync();
        Task GetDSNhanVienPhanViecByMacTauNgayXPAsync(GetDSNhanVienPhanViecByMacTauNgayXPInput input);
        Task PhanCongViecTuTruongTauAsync(PhanCongViecTuTruongTauInput input);
        /// <summary>
        /// Takes the same input type as the method above, but its Task carries a
        /// PhanCongLamViecTrenTau result.
        /// </summary>
        Task<PhanCongLamViecTrenTau> GetPhanCongLamViecAsync(GetDSNhanVienPhanViecByMacTauNgayXPInput input);

        Task LoadHanhLy_ListGaAllAsync(KienHangTheoTauInput input);

        /// <summary>
        /// Returns void, so any effect reaches the caller through the passed ticket or other state.
        /// </summary>
        void GetIconDoiTuong(DMTicket ticket);
        void GetIconBackGround(DMTicket ticket, bool isToaGiuongNam);
		bool CheckToaXeGiuongNam(string toaxe);
        Task<ResponseDetail<CheckVersionOutput>> CheckVersionAsync(CheckUpdateInput input);
        Task GetVeBSByIDAsync(GetVeBSByIDInput input);
	}
}
