/*
 * Plain data row in which ChoSo is an int and the other four fields are strings.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class ChiTietVeTheoToaXeItem
    {
        public int ChoSo { get; set; }
        public string GaDi { get; set; }
        public string GaDen { get; set; }
        public string HoTen { get; set; }
        public string CMND { get; set; }
    }
}
