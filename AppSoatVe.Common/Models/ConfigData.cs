using System;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// The user's working settings, kept in the cache: role, the train or station worked on, the
    /// load and upload intervals (minutes) and the state of the background jobs.
    /// </summary>
    public class ConfigData
    {
        public ChucDanh ChucDanh { get; set; }
        public string MaGa { get; set; }
        public HanhTrinh Ga { get; set; }
        public string MacTau { get; set; }
        public DateTime NgayXP { get; set; }
        public string ToaXeHienTai { get; set; }
        public PhanCongLamViecTrenTau CongViec { get; set; }

        public int? FetchingInterval { get; set; }
        public int? UploadingInterval { get; set; }
        public DateTime? LastFetched { get; set; }
        public bool IsFetching { get; set; }
        public DataFetchingStatus FetchingStatus { get; set; }
        public UploadValidationLogsStatus UploadingStatus { get; set; }
        /// <summary>
        /// Number of new open check requests.
        /// </summary>
        public int Yeucaumoi { get; set; }

        public bool IsSound { get; set; }
        public bool IsVibrate { get; set; }
    }

    public class DeviceInfoNew
    {
        public string DeviceName { get; set; }
    }
}
