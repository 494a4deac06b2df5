/*
 * Plain data row with three integer counters and a link to its BaoCaoDoanTauByGaItemGroup
 * category.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoDoanTauByGaItem
    {
        public string MaGaDen { get; set; }
        public int Km { get; set; }
        public int SoVeBan { get; set; }
        public int TienThu { get; set; }
        public BaoCaoDoanTauByGaItemGroup Category { get; set; }
    }
}
