using System;
using System.Globalization;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// A ticket (or, with GiaVe -1, an unsold seat of the seat map). Distances are kilometres from
    /// the train's origin, so a ticket is on board at station km k when GaDiKm &lt;= k &lt; GaDenKm.
    /// A Status starting with "T" marks a returned ticket.
    /// </summary>
    public class DMTicket : BaseModel
    {
        public long TicketId { get; set; }
        public string Status { get; set; }
        public string BookingCode { get; set; }
        /// <summary>
        /// Check value printed in the ticket's QR code next to TicketId.
        /// </summary>
        public string CheckSum { get; set; }

        public string MacTau { get; set; }
        /// <summary>
        /// Departure day of the train from its origin.
        /// </summary>
        public DateTime NgayXP { get; set; }
        public DateTime NgayGioDi { get; set; }
        public DateTime NgayGioDen { get; set; }
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public int GaDiKm { get; set; }
        public int GaDenKm { get; set; }

        public string ToaSo { get; set; }
        /// <summary>
        /// Coach type code of the ticket's coach (see ToaXeExtensions.GetCoachCategory).
        /// </summary>
        public string ToaXe { get; set; }
        public int ChoSo { get; set; }
        public string LoaiCho { get; set; }
        public string TenLoaiCho { get; set; }

        /// <summary>
        /// Passenger type code, a PassengerCategoryCode number as text.
        /// </summary>
        public string MaPt { get; set; }
        public string TenDoiTuong { get; set; }
        public string TenKH { get; set; }
        public string CMND { get; set; }
        public string LienHe { get; set; }

        /// <summary>
        /// -1 marks an unsold seat.
        /// </summary>
        public decimal GiaVe { get; set; }
        public int TienThu { get; set; }
        public string TienThuText => TienThu.ToString("#,##0", CultureInfo.InvariantCulture).Replace(',', '.') + " đ";

        public bool IsTicketValidated { get; set; }
        public string BackgroundImg { get; set; }
        public string IconDoiTuongToaXe { get; set; }
        public string IconDoiTuongList { get; set; }
        public string IconLenXuong { get; set; }

        /// <summary>
        /// The text of the ticket's QR code: TicketId and CheckSum joined by '|'.
        /// </summary>
        public string GetQRCode()
        {
            return TicketId.ToString(CultureInfo.InvariantCulture) + "|" + CheckSum;
        }

        private PassengerCategoryCode Category
        {
            get
            {
                int code;
                return int.TryParse(MaPt, NumberStyles.Integer, CultureInfo.InvariantCulture, out code) ? (PassengerCategoryCode)code : PassengerCategoryCode.Empty;
            }
        }

        public bool IsSenior() => Category == PassengerCategoryCode.VeryOld;

        public bool IsJunior() => Category == PassengerCategoryCode.Children;

        public bool IsStudent() => Category == PassengerCategoryCode.UniversityAttendee;

        public bool IsDisability() => Category == PassengerCategoryCode.Disabilitity;

        /// <summary>
        /// Railway staff, serving or retired.
        /// </summary>
        public bool IsPELROVIOStaff() => Category == PassengerCategoryCode.Cbnvds || Category == PassengerCategoryCode.Cbnvdshn;

        /// <summary>
        /// Passengers the state honours: heroic mothers, war invalids, revolution veterans, dioxin
        /// victims and diplomats.
        /// </summary>
        public bool IsStar()
        {
            switch (Category)
            {
                case PassengerCategoryCode.VnahMother:
                case PassengerCategoryCode.InjuredSoldier:
                case PassengerCategoryCode.HoatDongCachMang:
                case PassengerCategoryCode.DioxinVictim:
                case PassengerCategoryCode.NganhDS:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsOthers() => Category == PassengerCategoryCode.Other;
    }
}
