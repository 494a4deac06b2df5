namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// Job title of the signed-in user. Names that are one role spelled two ways share a value:
    /// station staff (TieuThuong, the login's "NV Ga") = NhanVienGa = GA = NV_ga; train crew
    /// (SoatVeTau, the login's "NV Tàu") = NhanVienToTau = NHANVIENTAU; train chief TruongTau =
    /// TRUONGTAU.
    /// </summary>
    public enum ChucDanh
    {
        LAI_TAU = 1,
        TieuThuong = 2,
        NhanVienGa = TieuThuong,
        GA = TieuThuong,
        NV_ga = TieuThuong,
        SoatVeTau = 3,
        NhanVienToTau = SoatVeTau,
        NHANVIENTAU = SoatVeTau,
        TruongTau = 4,
        TRUONGTAU = TruongTau,
        QuanDoc = 5,
        SoatVe = 6,
        SoatVeCua = 7,
        NVCT = 8,
        NVSXCK = 9,
        NVSoatVeHanhLy = 10,
        NhanVienVanChuyenGa = 11,
        TieuTruong = 12,
        PhoTruong = 13,
        TroLyDoanTau = 14,
        Canbohanhtrinh = 15
    }

    /// <summary>
    /// Outcome of a check. OK, the default, is a check done; InValidated (-1) marks a log that waits
    /// for its result, which the background upload does not pick.
    /// </summary>
    public enum ResultCode
    {
        InValidated = -1,
        OK = 0,
        Success = 1,
        OTHER = 2,
        WRONG = 3,
        ViDaIn = 4,
        TicketReturned = 5
    }

    /// <summary>
    /// How a ticket was checked; the values match ValidatedMethod, which CommonService casts to.
    /// </summary>
    public enum CheckType
    {
        GiayTo = ValidatedMethod.DirectKey
    }

    public enum MovingDirection
    {
        In
    }

    /// <summary>
    /// State of the background data load, as the Android fetch service reports it.
    /// </summary>
    public enum DataFetchingStatus
    {
    }
}
