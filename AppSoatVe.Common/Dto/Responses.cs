using AppSoatVe.Common.Models;
using System.Collections.Generic;

namespace AppSoatVe.Common.Dto
{
    public class TicketData2
    {
        public IEnumerable<DMTicket> Data { get; set; }
    }

    public class GetTicketCheckOutput
    {
        public IEnumerable<TicketCheckItem> YeuCaus { get; set; }
    }

    /// <summary>
    /// The server's verdict on an upload: Success when every log was stored against a valid ticket.
    /// </summary>
    public class UploadValidationLog
    {
        public ResultCode Result { get; set; }
    }

    public class GetListPhanCongViecByMacTauNgayXPOutput
    {
        public int Status { get; set; }
        public IEnumerable<PhanCongLamViecTrenTau> data { get; set; }
    }

    public class ListGaXuongTheoTauOutput
    {
        public IEnumerable<ListGaXuongByTauMobileItem> data { get; set; }
    }

    public class ListGaXuongByTauMobileItem
    {
        public int? GaID { get; set; }
        public string MaGa { get; set; }
        public string TenGa { get; set; }
        public string KeyWord { get; set; }
    }

    public class GetVeBSByIDOutput
    {
        public VeBoSungItem VeBoSung { get; set; }
    }

    /// <summary>
    /// A receipt for a fare collected on board. TienThu is in thousands of dong; the Text fields
    /// come ready to show.
    /// </summary>
    public class VeBoSungItem
    {
        public string RefID { get; set; }
        public string TieuDeText { get; set; }
        public string CongTyText { get; set; }
        public string BienLaiIDText { get; set; }
        public string NgayThangText { get; set; }
        public string NguoiMua { get; set; }
        public string GiayTo { get; set; }
        public string CongTy { get; set; }
        public string DiaChi { get; set; }
        public string MST { get; set; }
        public string LyDo { get; set; }
        public decimal? TienThu { get; set; }
        public string TienThuText { get; set; }
        public string TienThuDienGiai { get; set; }
        public string NhanVienText { get; set; }
        public string LinkTraCuuHDText { get; set; }
    }

    public class CheckVersionOutput
    {
    }

    /// <summary>
    /// State of a device on the server: 0 registered, 1 locked, 2 unknown, 3 waiting for its
    /// registration.
    /// </summary>
    public class DeviceInfo
    {
        public int Status { get; set; }
    }
}
