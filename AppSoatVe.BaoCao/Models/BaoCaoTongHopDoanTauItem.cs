/*
 * Plain data row keyed by a DMToaXe, where TylePhanTram is a decimal while the counters and
 * TienThu are int.
 */
using AppSoatVe.Common.Models;

namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoTongHopDoanTauItem
    {
        public DMToaXe Toa { get; set; }
        public int Km { get; set; }
        public int SoVeSoat { get; set; }
        public int SoVe { get; set; }
        public decimal TylePhanTram { get; set; }
        public int TienThu { get; set; }
    }
}
