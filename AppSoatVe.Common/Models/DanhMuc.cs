using System.Collections.Generic;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// A station of a train's route (Km from the origin) or of the luggage station list.
    /// </summary>
    public class HanhTrinh : SelectableModel
    {
        public int Id { get; set; }
        public string MaGa { get; set; }
        public string TenGa { get; set; }
        public string Keyword { get; set; }
        public int Km { get; set; }
    }

    /// <summary>
    /// A coach of a train. Chos holds the seat map, Chos[i] being seat i + 1.
    /// </summary>
    public class DMToaXe : BaseModel
    {
        public string ToaSo { get; set; }
        public string ToaSoText { get; set; }
        /// <summary>
        /// Coach type code (see ToaXeExtensions.GetCoachCategory).
        /// </summary>
        public string ToaXe { get; set; }
        public int SoCho { get; set; }
        public List<DMTicket> Chos { get; set; }
        /// <summary>
        /// Label of a report row that stands for no coach, such as the total.
        /// </summary>
        public string SubIndex { get; set; }

        /// <summary>
        /// Sort key: the leading number of ToaSo ("3P" sorts with 3); coaches without one go last.
        /// </summary>
        public int ToaSoSX
        {
            get
            {
                int n = 0, i = 0;
                for (; ToaSo != null && i < ToaSo.Length && char.IsDigit(ToaSo[i]); i++)
                    n = n * 10 + (ToaSo[i] - '0');
                return i == 0 ? int.MaxValue : n;
            }
        }
    }

    public class DMTau : BaseModel
    {
        public string MacTau { get; set; }
    }

    public class DMDoiTuong : SelectableModel
    {
        public string MaPT { get; set; }
        public string TenPT { get; set; }
    }

    public class DMLoaiCho : SelectableModel
    {
        public string LoaiCho { get; set; }
        public string TenLoaiCho { get; set; }
        public string NhomCho { get; set; }
    }

    public class DMNhomCho : SelectableModel
    {
        public string NhomCho { get; set; }
        public string TenNhomCho { get; set; }
    }

    public class DMCongViec : BaseModel
    {
        public int ID { get; set; }
        public string TenCongViec { get; set; }
    }

    /// <summary>
    /// A crew member of a train on a day and the task the train chief gave them.
    /// </summary>
    public class PhanCongLamViecTrenTau : BaseModel
    {
        public string MaNV { get; set; }
        public string TenNV { get; set; }
        public short? DMCongViecID { get; set; }
        public string CongViecText { get; set; }
        public string NguoiPhanCong { get; set; }
    }
}
