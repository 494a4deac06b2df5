/*
 * Plain data pair of a string ToaSo and an integer count.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoDoiTuongHanhKhachTrenTauItem
    {
        public string ToaSo { get; set; }
        public int SoLuong { get; set; }
    }
}
