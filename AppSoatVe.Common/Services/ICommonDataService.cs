/*
 * Declares a contract for a local data store. It covers building and clearing the cache, clearing
 * data and settings, saving and updating ticket-check and validation-log records, and reading
 * lists back as observable collections.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace AppSoatVe.Common.Services
{
    public interface ICommonDataService
    {
        /// <summary>
        /// ClearCacheData defaults to false, so callers that omit it pass false.
        /// </summary>
        bool InitCacheData(bool ClearCacheData = false);

        void ClearCache();

        void ClearData();

        void CleanSettings();

        void SaveListLichSuSoatVe();

        void UpdateTicketCheckItem(TicketCheckItem ticketCheck);

        /// <summary>
        /// This is the only member here that returns a Task, so callers must await it to see
        /// completion or failure.
        /// </summary>
        Task UpdateValidationLog(long ticketId, int code);

        ObservableCollection<DMDoiTuong> getListDoiTuong();

        ObservableCollection<DMLoaiCho> getListLoaiCho();

        ObservableCollection<HanhTrinh> getListGaHangHoa();
        ObservableCollection<DMTicket> getListTicket();

        ObservableCollection<DMToaXe> getListToaXe();
        ObservableCollection<HanhTrinh> getListHanhTrinh();

        ObservableCollection<ValidationLog> getListLichSuSoatVeChuaUpload();

        ObservableCollection<ValidationLog> getListLichSuSoatVe();

        ObservableCollection<CauHinhSuatAn> getListCauHinhSuatAn();

        ObservableCollection<TicketCheckItem> getListTicketCheck();

        ConfigData GetConfigData();
        /// <summary>
        /// Returns IEnumerable rather than ObservableCollection like the other list getters, so the
        /// result carries no change notifications.
        /// </summary>
        IEnumerable<DMTicket> getListTicketBySearch(GetTicketsInput input);

        ObservableCollection<DMTau> getListMacTau();
        ObservableCollection<DMCongViec> getListCongViec();

        ObservableCollection<BarCode> getListCheckHanhLy();
    }
}
