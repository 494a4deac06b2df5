/*
 * Plain data row of two strings and an integer SoLuong count.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoLoaiChoHanhKhachTrenTauItem
    {
        public string LoaiCho { get; set; }
        public string TenLoaiCho { get; set; }
        public int SoLuong { get; set; }
    }
}
