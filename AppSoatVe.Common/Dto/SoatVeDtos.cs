using AppSoatVe.Common.Models;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AppSoatVe.Common.Dto
{
    /// <summary>
    /// A scanned QR code and where the checker works: the server judges the ticket against the
    /// train run (MacTau, NgayXP) and, when given, the coach ToaSo.
    /// </summary>
    public class ValidateTicketInput
    {
        public string QRCode { get; set; }
        public string MacTau { get; set; }
        public DateTime NgayXP { get; set; }
        public string ToaSo { get; set; }
    }

    /// <summary>
    /// The ticket the QR code names (null when it names none), whether it passed, and the outcome:
    /// OTHER when the ticket was checked before.
    /// </summary>
    public class ValidateTicketOutput
    {
        public DMTicket Ticket { get; set; }
        public ResultCode ResultCode { get; set; }
        public bool Passed { get; set; }
    }

    public class GetHanhTrinhInput
    {
        public DateTime NgayXp { get; set; }
        public string MacTau { get; set; }
    }

    public class LoadToaXeByTrainInput
    {
        public DateTime NgayXp { get; set; }
        public string MacTau { get; set; }
    }

    /// <summary>
    /// The coaches of a train run.
    /// </summary>
    public class LoadToaXeByTrain
    {
        public List<DMToaXe> Data { get; set; }
    }

    public class CheckInSoatVeOutput
    {
    }

    /// <summary>
    /// A train run carrying luggage; MoTaText is its line in the train picker.
    /// </summary>
    public class ThongTinTauItem
    {
        public long? TauID { get; set; }
        public string MacTau { get; set; }
        public string MoTaText { get; set; }
    }

    /// <summary>
    /// The luggage trains of MacTau, or of every train when MacTau is null.
    /// </summary>
    public class KienHangInput
    {
        public string MacTau { get; set; }
        public int GaID { get; set; }
        public string ApiAuthKey { get; set; }
    }

    public class ListXeTheoTauOutput
    {
        public IEnumerable<ListXeByTauMobileItem> data { get; set; }
    }

    public class ListXeByTauMobileItem
    {
        public string SoHieuXe { get; set; }
        public string PhanLoaiXe { get; set; }
    }

    /// <summary>
    /// One step of a parcel: LoaiTN 0/1 into/out of the warehouse, 2/3 onto/off the train, 4 refused.
    /// </summary>
    public class KienHangMobileInput
    {
        public int LoaiTN { get; set; }
        public string Username { get; set; }
        public int KienHangID { get; set; }
        public string ApiAuthKey { get; set; }
        public string MaCT { get; set; }
        public long? TauID { get; set; }
        public int GaID { get; set; }
        public string GhiChu { get; set; }
    }

    public class SoHangDiResult
    {
    }

    /// <summary>
    /// Rows, one section per station with its totals, and the grand totals as text.
    /// </summary>
    public class KienHangTheoTauOutput
    {
        public IEnumerable<KienHangTheoTauGroup> PrintItems { get; set; }
        public string TrongLuongText { get; set; }
        public string ThanhTienText { get; set; }
    }

    public class KienHangTheoTauGroup
    {
        public string TenGa { get; set; }
        public decimal? TrongLuongTT { get; set; }
        public decimal? ThanhTien { get; set; }
        public IEnumerable<KienHangTheoTauItem> data { get; set; }
    }

    /// <summary>
    /// Fields the luggage and parcel lists share: a row is an item or a station's total (IsGroup);
    /// IndexIcon* place the warehouse and train confirmation icons (TrangThaiXacNhanHangHoa).
    /// </summary>
    public abstract class HangHoaRow : BaseModel
    {
        public int Index { get; set; }
        public bool IsGroup { get; set; }
        public bool IsNotGroup { get; set; }
        public bool IsShowTuChoi { get; set; }
        public string TenGaGroup { get; set; }
        public string ThongTinText { get; set; }
        public int IndexIconKhoDaXN { get; set; }
        public int IndexIconTauDaXN { get; set; }
        public decimal? TrongLuongTT { get; set; }

        public string IconKhoDaXN => IndexIconKhoDaXN == (int)TrangThaiXacNhanHangHoa.DaXN ? "ic_kho_daxn" : "ic_kho_chuaxn";
        public string IconTauDaXN => IndexIconTauDaXN == (int)TrangThaiXacNhanHangHoa.DaXN ? "ic_tau_daxn" : "ic_tau_chuaxn";
        public string TrongLuongText => TrongLuongTT?.ToString("#,##0.#", CultureInfo.InvariantCulture);

        protected static string Money(decimal? value) => value?.ToString("#,##0", CultureInfo.InvariantCulture).Replace(',', '.');
    }

    public class KienHangTheoTauItem : HangHoaRow
    {
        public int? KienHangID { get; set; }
        public string RefID { get; set; }
        public long? TauID { get; set; }
        public int? GaLenTauID { get; set; }
        public string MaCTSoHuuTau { get; set; }
        public string TenHang { get; set; }
        public string SoHieuXe { get; set; }
        public string TenGaLenTau { get; set; }
        public string TenGaXuongKH { get; set; }
        public string TenGaVaoSo { get; set; }
        public string TenGaHienThi { get; set; }
        /// <summary>
        /// HangHoaTauDaXN of the train's confirmation; null when the train has not answered.
        /// </summary>
        public int? TauDaXN { get; set; }
        public decimal? ThanhTien { get; set; }
        public string ThanhTienText => Money(ThanhTien);
    }

    public class DonHangTheoTauInput
    {
        public int Kieu { get; set; }
        public DateTime NgayXP { get; set; }
        public string MacTau { get; set; }
        public int? GaID { get; set; }
        public string ApiAuthKey { get; set; }
    }

    public class DonHangTheoTauOutput
    {
        public List<DonHangTheoTauGroup> PrintItems { get; set; }
        public string TrongLuongText { get; set; }
        public string TongTienThuText { get; set; }
    }

    public class DonHangTheoTauGroup
    {
        public string TenGa { get; set; }
        public decimal? TrongLuongTT { get; set; }
        public decimal? TongTienThu { get; set; }
        public IEnumerable<DonHangTheoTauItem> data { get; set; }
    }

    public class DonHangTheoTauItem : HangHoaRow
    {
        public long? donHangID { get; set; }
        public DateTime NgayXP { get; set; }
        public string MacTau { get; set; }
        public int TauDaXN { get; set; }
        public int SoLuongKien { get; set; }
        public decimal? TongTienThu { get; set; }
        public string ThanhTienText => Money(TongTienThu);
    }

    public class RefuseDonHangTheoTauInput
    {
        public string Username { get; set; }
        public long DonHangID { get; set; }
        public string ApiAuthKey { get; set; }
        public DateTime NgayXP { get; set; }
        public string MacTau { get; set; }
        public string GhiChu { get; set; }
    }

    public class DonHangTheoTauResult
    {
    }
}
