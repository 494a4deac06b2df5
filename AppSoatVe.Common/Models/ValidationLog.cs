using System;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// One check of one ticket. Result InValidated marks a log still waiting for its result, which
    /// the background upload leaves alone; Uploaded tells whether the server has it.
    /// </summary>
    public class ValidationLog
    {
        public int Id { get; set; }
        public long TicketId { get; set; }
        public string QRCode { get; set; }
        public ValidatedMethod Method { get; set; }
        public CheckType CheckType { get; set; }
        public ResultCode Result { get; set; }
        public DateTime ThoiGianSoat { get; set; }
        public string UserName { get; set; }
        public string DeviceId { get; set; }
        public ValidationLocation Location { get; set; }
        public string MaGa { get; set; }
        public MovingDirection Direction { get; set; }
        /// <summary>
        /// 1 when the check came with photos of the passenger's papers.
        /// </summary>
        public int IsRequest { get; set; }
        /// <summary>
        /// Photo links joined by ';'.
        /// </summary>
        public string PictureUrl { get; set; }
        public bool Uploaded { get; set; }

        public string ViTriText
        {
            get
            {
                switch (Location)
                {
                    case ValidationLocation.Station:
                        return "Ga " + MaGa;
                    case ValidationLocation.AutoGate:
                        return "Cổng soát vé";
                    default:
                        return "Trên tàu";
                }
            }
        }
    }
}
