/*
 * Plain data holder with a string Toa key and three integer totals.
 */
namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoDoanTauByGaItemGroup
    {
        public string Toa { get; set; }
        public int Km { get; set; }
        public int SoVeBan { get; set; }
        public int TienThu { get; set; }
    }
}
