/*
 * Plain data row with two string keys and two separate integer counts.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoHanhKhachLenXuongItem
    {
        public string ToaXe { get; set; }
        public string MaGa { get; set; }
        public int SoLuongLen { get; set; }
        public int SoLuongXuong { get; set; }
    }
}
