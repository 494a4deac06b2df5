using System.Linq;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// A scanned ticket and what the check found. Each flag starts true (nothing found against
    /// it) and the check clears the ones that fail.
    /// </summary>
    public class VerifiedTicket : DMTicket
    {
        public bool TrainExpected { get; set; } = true;
        public bool DepartureDateExpected { get; set; } = true;
        public bool CoachExpected { get; set; } = true;
        public bool StationExpected { get; set; } = true;
        public bool IsDestinationExpected { get; set; } = true;
        public bool TravelTimeExpected { get; set; } = true;
        public bool TravelDateExpected { get; set; } = true;

        /// <summary>
        /// Copies every field of the ticket the server returned.
        /// </summary>
        public VerifiedTicket(DMTicket ticket)
        {
            foreach (var p in typeof(DMTicket).GetProperties().Where(p => p.CanWrite))
                p.SetValue(this, p.GetValue(ticket));
        }
    }

    /// <summary>
    /// What the checker is told after a scan.
    /// </summary>
    public enum TicketErrorCode
    {
        Valid,
        InvalidQRCode,
        InvalidInformation,
        TraVe
    }

    /// <summary>
    /// The luggage list a train shows, in the order of its picker: already off the train, on the
    /// train, expected to board.
    /// </summary>
    public enum LoaiLayDs
    {
        DenKeHang = 0,
        TrenTau = 1,
        LenTau = 2
    }

    /// <summary>
    /// The train's answer to a parcel handed over to it.
    /// </summary>
    public enum HangHoaTauDaXN
    {
        ChuaXN = 0,
        DaXN = 1,
        TuChoi = 2
    }

    /// <summary>
    /// Confirmed or not; the value is also the row of its icon in a list row.
    /// </summary>
    public enum TrangThaiXacNhanHangHoa
    {
        DaXN = 0,
        ChuaXN = 1
    }
}
