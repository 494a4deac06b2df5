/*
 * Plain data row whose fields are all strings, HKKM and TienThu included, so none of them is
 * numeric.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class ChiTietVeTheoGaItem
    {
        public string MaGa { get; set; }
        public string ToaSo { get; set; }
        public string ChoSo { get; set; }
        public string HKKM { get; set; }
        public string TienThu { get; set; }
    }
}
