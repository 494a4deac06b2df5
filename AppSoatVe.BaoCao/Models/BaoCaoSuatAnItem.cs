/*
 * Plain data row in which ThoiGian and ListChos are held as strings, not parsed into structured
 * types here.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoSuatAnItem
    {
        public string ToaXe { get; set; }
        public string MaGa { get; set; }
        public int SoLuong { get; set; }
        public string ThoiGian { get; set; }
        public string ToaSo { get; set; }
        public string ListChos { get; set; }
    }
}
