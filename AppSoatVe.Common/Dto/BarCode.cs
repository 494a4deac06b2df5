using AppSoatVe.Common.Models;
using System;
using Xamarin.Forms;

namespace AppSoatVe.Common.Dto
{
    /// <summary>
    /// A scanned luggage label waiting to be sent. Loai: 0/1 into/out of the warehouse, 2/3 onto/off
    /// the train.
    /// </summary>
    public class BarCode : BaseModel
    {
        public int KienHangID { get; set; }
        public DateTime ThoiGianSoat { get; set; }
        public BarCodeStatus StatusUpload { get; set; }
        public int Loai { get; set; }
        public int GaID { get; set; }
        public long? TauID { get; set; }
        public string MaGa { get; set; }

        public string LoaiTNText
        {
            get
            {
                switch (Loai)
                {
                    case 0: return "Vào kho";
                    case 1: return "Ra kho";
                    case 2: return "Lên tàu";
                    case 3: return "Xuống tàu";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// FontAwesome glyph of the upload state: clock (waiting), spinner (sending), warning (failed),
        /// check (sent).
        /// </summary>
        public string IconStatus
        {
            get
            {
                switch (StatusUpload)
                {
                    case BarCodeStatus.Sending: return "\uf110";
                    case BarCodeStatus.ErrorSending: return "\uf071";
                    case BarCodeStatus.Sent: return "\uf00c";
                    default: return "\uf017";
                }
            }
        }

        public Color TextColorIcon
        {
            get
            {
                switch (StatusUpload)
                {
                    case BarCodeStatus.Sending: return Color.FromHex("#0697DB");
                    case BarCodeStatus.ErrorSending: return Color.Red;
                    case BarCodeStatus.Sent: return Color.Green;
                    default: return Color.Gray;
                }
            }
        }
    }

    /// <summary>
    /// Upload state of a luggage scan. A scan is saved as New and the upload loop picks UnSent:
    /// the two are one value.
    /// </summary>
    public enum BarCodeStatus
    {
        New = 0,
        UnSent = New,
        Sending = 1,
        ErrorSending = 2,
        Sent = 3
    }
}
