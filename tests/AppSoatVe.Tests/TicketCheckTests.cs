/*
 * These tests drive the simulated phone through the ticket check. Each one logs in, loads train
 * NA1, opens "Soát vé", feeds a scanned QR and waits for the expected toast. QrPng writes a
 * grayscale PNG by hand, pixel by pixel, from a QR code that ZXing renders.
 */
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The ticket check's outcomes on the phone. NA1 leaves Hà Nội five minutes after the server starts, so its
    /// tickets fall inside the ±2 h window.
    /// </summary>
    public class TicketCheckTests
    {
        /// <summary>
        /// Shared toast prefix: the timing cases append their reason to it, while the on-board
        /// cases wait for the prefix alone.
        /// </summary>
        private const string WrongInformation = "toast: Vé sai thông tin. Vui lòng kiểm tra lại";

        [Fact]
        public void ReturnedTicket_IsRefused()
        {
            using var phone = CheckJobTests.OnNA1();
            phone.Menu("Soát vé");
            phone.Run("scan " + CheckJobTests.Qr(71000142));
            phone.Until("toast: Vé đã được trả lại, không còn giá trị sử dụng");
        }

        [Theory]
        [InlineData(71000143, 0, " Thời gian soát vé cần trong 2 tiếng trước giờ tàu chạy!")]
        [InlineData(71000146, -1, " Thời gian soát vé đã quá 2 tiếng sau giờ tàu chạy!")]
        public void BoardingTimeMoreThanTwoHoursAway_IsWrongInformation(long ticketId, int dayOffset, string why)
        {
            using var phone = new Phone();
            phone.LoginAs();
            // Loads NA1 for today or the day before, as dayOffset says, instead of going through
            // OnNA1, so the scanned ticket is checked against that day's run.
            phone.LoadTrain("NA1", DateTime.Today.AddDays(dayOffset));
            phone.Menu("Soát vé");
            phone.Run("scan " + CheckJobTests.Qr(ticketId));
            phone.Until(WrongInformation + why);
        }

        /// <summary>
        /// The check page's station and coach pickers are there for NVCT/NVSXCK, roles no login sets: set in the
        /// app's data as the data would hold it. 71000140 rides coach 1 from Hà Nội to Thanh Hóa.
        /// </summary>
        [Theory]
        [InlineData("Chọn ga dừng tàu", "Vinh")]
        [InlineData("Chọn toa số", "2")]
        public void OnBoardCheck_AtAStationPastTheDestinationOrInAnotherCoach_IsWrongInformation(string picker, string item)
        {
            using var phone = CheckJobTests.OnNA1();
            // The role is set after login and before the page opens, so the page shows its station
            // and coach pickers.
            phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh = ChucDanh.NVCT;
            phone.Menu("Soát vé");
            // The picker's screen must show the chosen item, which confirms the selection took
            // before the scan.
            Assert.Contains(item, phone.Run($"pick {phone.Number(picker)} {item}"));
            phone.Run("scan " + CheckJobTests.Qr(71000140));
            phone.Until(WrongInformation);
        }

        /// <summary>
        /// A grey PNG of the QR code of text, as the camera would see it.
        /// </summary>
        internal static string QrPng(string text)
        {
            var image = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 240, Height = 240 } }.Write(text);
            // Each row gets one leading filter byte, left 0 (no filter), so a 240-pixel row takes
            // 241 bytes.
            var raw = new byte[image.Height * (image.Width + 1)];
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    raw[y * (image.Width + 1) + 1 + x] = image.Pixels[(y * image.Width + x) * 4];
            var idat = new MemoryStream();
            // leaveOpen keeps idat readable after the zlib stream is disposed, and disposing it
            // flushes the compressed data.
            using (var zlib = new ZLibStream(idat, CompressionLevel.Fastest, true))
                zlib.Write(raw);
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, image.Width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), image.Height);
            // Bit depth 8; the remaining zero bytes select grayscale colour type 0, default
            // compression and filter method, and no interlace.
            header[8] = 8;
            var png = new MemoryStream();
            // The fixed PNG file signature.
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            foreach (var (type, data) in new[] { ("IHDR", header), ("IDAT", idat.ToArray()), ("IEND", new byte[0]) })
            {
                var chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                // Standard CRC-32 with the reflected polynomial, run over the chunk type and data
                // but not the length; it starts at all ones and is inverted on write.
                uint crc = 0xFFFFFFFF;
                foreach (var b in chunk)
                {
                    crc ^= b;
                    for (int i = 0; i < 8; i++)
                        crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
                var bytes = new byte[4];
                // The length field counts only the data bytes, without the type.
                System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(bytes, data.Length);
                png.Write(bytes);
                png.Write(chunk);
                System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(bytes, ~crc);
                png.Write(bytes);
            }
            var file = Path.Combine(Path.GetTempPath(), "qr-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, png.ToArray());
            return file;
        }
    }
}
