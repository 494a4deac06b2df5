using AppSoatVe.Common.Models;
using System;
using System.Collections.Generic;

namespace AppSoatVe.Common.Dto
{
    /// <summary>
    /// A ticket id, booking code or identity number.
    /// </summary>
    public class SearchTicketsInput
    {
        public string Keyword { get; set; }
    }

    /// <summary>
    /// Criteria for a search of the local ticket cache; the first one set is used.
    /// </summary>
    public class GetTicketsInput
    {
        public string MaGa { get; set; }
        public string MacTau { get; set; }
        public DateTime NgayXP { get; set; }
        public string Keyword { get; set; }
        public string QRCode { get; set; }
        public string CMND { get; set; }
        public long TicketId { get; set; }
    }

    public class GetTicketsByStationInput
    {
        public string MaGa { get; set; }
    }

    public class GetTicketsByTrainInput
    {
        public string MacTau { get; set; }
        public DateTime NgayXp { get; set; }
    }

    /// <summary>
    /// Check requests of a train and day; an empty Toa means every coach.
    /// </summary>
    public class GetTicketCheckInput
    {
        public string MacTau { get; set; }
        public DateTime NgayXuatPhat { get; set; }
        public string Toa { get; set; }
    }

    /// <summary>
    /// The train key "MACTAU@yyyy-MM-dd".
    /// </summary>
    public class GetCauHinhSuatAnInput
    {
        public string trainKey_NgayXP { get; set; }
    }

    /// <summary>
    /// ListTicketId carries the train key "MACTAU@yyyy-MM-dd": the logs of that train's tickets.
    /// </summary>
    public class GetValidationLogsAllInput
    {
        public string ListTicketId { get; set; }
    }

    /// <summary>
    /// The logs the signed-in user uploaded.
    /// </summary>
    public class GetValidationLogsInput
    {
    }

    public class UploadValidationLogsInput
    {
        public List<ValidationLog> Data { get; set; }
    }

    public class LoadDMMacTauByGaInput
    {
        public string MaGa { get; set; }
        public DateTime NgayDi { get; set; }
    }

    /// <summary>
    /// A luggage-service request; ApiAuthKey is the MD5 of the service's shared key.
    /// </summary>
    public class KienHangTheoTauInput
    {
        public long? TauID { get; set; }
        public int Kieu { get; set; }
        public string SoHieuXe { get; set; }
        public int? GaXuongID { get; set; }
        public string ApiAuthKey { get; set; }
    }

    /// <summary>
    /// NgayXP is the departure day as "MM-dd-yyyy".
    /// </summary>
    public class GetDSNhanVienPhanViecByMacTauNgayXPInput
    {
        public string MacTau { get; set; }
        public string NgayXP { get; set; }
    }

    public class PhanCongViecTuTruongTauInput
    {
        public List<PhanCongLamViecTrenTau> ListPhanCongLamViecTrenTau { get; set; }
    }

    public class GetVeBSByIDInput
    {
        public long ID { get; set; }
    }

    public class CheckUpdateInput
    {
    }

    public class CheckDeviceInput
    {
        public string DeviceKey { get; set; }
    }

    /// <summary>
    /// The device asking to be registered.
    /// </summary>
    public class DeviceInfoInput
    {
        public string DeviceKey { get; set; }
        public string SerialNumber { get; set; }
        public string IMEI { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public string PlatformVersion { get; set; }
    }
}
