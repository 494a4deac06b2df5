namespace Infra.Common.Form.Models
{
    /// <summary>
    /// Profile of a staff member as the staff service stores it.
    /// </summary>
    public class NhanVienModel
    {
        public string NhanVienID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string TenNV { get; set; }
        public string MaCT { get; set; }
        public string FileAPIKey { get; set; }
        public int? LoaiNV { get; set; }
        public string ThietBiID { get; set; }
        public string Avarta { get; set; }
        public string DienThoai { get; set; }
    }

    /// <summary>
    /// Registers the device a staff member signs in on.
    /// </summary>
    public class ThemMoiDangKyThietBiModel
    {
        public string MaCT { get; set; }
        public int LoaiNV { get; set; }
        public string ThietBiID { get; set; }
        public string UserName { get; set; }
        public string NhanVienID { get; set; }
        public int LoaiThietBi { get; set; }
        public string UserID { get; set; }
    }

    public class XoaDangKyThietBiModel
    {
    }

    /// <summary>
    /// Push-notification token of a device.
    /// </summary>
    public class ThietBiFireBaseModel
    {
        public string ThietBiID { get; set; }
        public string FireBaseToken { get; set; }
    }

    public class SearchRecomment
    {
        public string SearchText { get; set; }
    }
}
