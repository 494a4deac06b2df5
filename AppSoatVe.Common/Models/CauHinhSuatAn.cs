using System;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// A meal served on a train: LoaiBua 0/1/2 = breakfast/lunch/dinner, NgaySo days after the
    /// departure day, served between NgayGioAnTu and NgayGioAnDen. Passengers boarding at or leaving
    /// at the kilometre points listed (comma separated) in LoaiTruGaDiKM/LoaiTruGaDenKM get none.
    /// </summary>
    public class CauHinhSuatAn
    {
        public int LoaiBua { get; set; }
        public int NgaySo { get; set; }
        public DateTime NgayGioAnTu { get; set; }
        public DateTime NgayGioAnDen { get; set; }
        public string LoaiTruGaDiKM { get; set; }
        public string LoaiTruGaDenKM { get; set; }
    }

    /// <summary>
    /// One meal slot of the meal report, built from the CauHinhSuatAn rows of one LoaiBua and day.
    /// </summary>
    public class MenuCauHinhSuatAn : SelectableModel
    {
        public int ID { get; set; }
        public string Key { get; set; }
        public string TieuDe { get; set; }
        public DateTime NgayGioAnTu { get; set; }
        public DateTime NgayGioAnDen { get; set; }
        public string LoaiTruGaDiKM { get; set; }
        public string LoaiTruGaDenKM { get; set; }
    }
}
