/*
 * Plain data row that pairs a HanhTrinh value with three integer counters, with no logic.
 */
using AppSoatVe.Common.Models;

namespace AppSoatVe.BaoCao.Models
{
    public class BaoCaoDoanhThuDoanTauTheoGaItem
    {
        public HanhTrinh Ga { get; set; }
        public int SoHanhKhach { get; set; }
        public int HKKM { get; set; }
        public int TienThu { get; set; }
    }
}
