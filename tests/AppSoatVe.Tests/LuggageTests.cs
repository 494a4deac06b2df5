using AppSoatVe.Common.Models;
using System;
using System.Linq;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// Luggage and parcel rules on the phone, in a luggage role (see CargoJobTests.Cargo): a refused label, and the
    /// station filters of the lists.
    /// </summary>
    public class LuggageTests
    {
        [Fact]
        public void CheckInOfAnItemAlreadyOnBoard_IsRefused_AndLeftAsItWas()
        {
            using var phone = CargoJobTests.Cargo();
            CargoJobTests.LuggageCheck(phone, "CHECKIN");
            phone.Run("camera " + TicketCheckTests.QrPng("5104"));
            // The row's status icon: a warning (ErrorSending).
            phone.Until("5104 | " + DateTime.Today.ToString("dd/MM/yyyy"));
            phone.Until(s => s.Split('\n').Any(x => x.Contains("5104 |") && x.Contains("| \uf071")), "the refusal");
            Assert.Equal((int)LoaiLayDs.TrenTau, phone.OnServer(s => s.Seed.KienHang.Single(x => x.KienHangID == 5104).Kieu));
        }

        [Fact]
        public void LuggageList_OnBoard_FilteredByDropOffStation()
        {
            using var phone = CargoJobTests.Cargo();
            phone.OnServer(s => s.Seed.KienHang.Single(x => x.KienHangID == 5001).Kieu = (int)LoaiLayDs.TrenTau);
            phone.Menu("Hành lý trên tàu");
            phone.Until("Cộng Quảng Ngãi");
            phone.Run("pick 3 Trên tàu");
            phone.Until("Cộng Nha Trang | 45 | 380.000");
            phone.Run("tap 6");
            phone.Until("Tìm kiếm ga");
            phone.Run("type 1 sai");
            phone.Until("Sài Gòn");
            phone.Tap("Sài Gòn");
            var screen = phone.Until("Cộng Sài Gòn | 49.5 | 470.000");
            Assert.DoesNotContain("Cộng Nha Trang", screen);
            Assert.Contains("49.5 kg", screen);
            // Another train: its list is not filtered by the station picked on the first.
            phone.Run("pick 2 SE1 - " + DateTime.Today.ToString("dd/MM/yyyy"));
            phone.Until("Cộng Vinh | 95 | 420.000");
        }

        [Fact]
        public void ParcelOrders_FilteredByStation()
        {
            using var phone = CargoJobTests.Cargo();
            phone.Menu("Thông tin hàng lẻ");
            phone.Until("7101 - Công ty");
            phone.Run("tap 5");
            phone.Until("Tìm kiếm ga");
            phone.Run("type 1 vinh");
            phone.Until("Vinh");
            phone.Tap("Vinh");
            // SE1's only order of today boards at Hà Nội.
            phone.Until("Không có dữ liệu thông tin hàng lẻ.");
        }
    }
}
