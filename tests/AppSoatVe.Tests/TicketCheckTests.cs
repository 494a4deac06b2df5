using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Server;
using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.Views;
using Infra.Common.Events;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// Checking a ticket by its QR code on the check page. NA1 leaves Hà Nội five minutes after the
    /// server starts, so its tickets fall inside the ±2 h window.
    /// </summary>
    public class TicketCheckTests
    {
        private const string WrongInformation = "Vé sai thông tin. Vui lòng kiểm tra lại";

        private static string Qr(long ticketId) => new DMTicket { TicketId = ticketId, CheckSum = ServerState.CheckSumOf(ticketId) }.GetQRCode();

        /// <summary>
        /// The check page on NA1's run of the day (or of dayOffset), as a checker on board.
        /// </summary>
        private static async Task<SoatVePageViewModel> OpenCheck(SoatVeScreen screen, int dayOffset = 0)
        {
            await screen.App.Common.GetListDoiTuongAsync();
            await screen.App.Common.GetListLoaiChoAsync();
            screen.Config.ChucDanh = ChucDanh.SoatVeTau;
            screen.Config.MacTau = "NA1";
            screen.Config.NgayXP = DateTime.Today.AddDays(dayOffset);
            return screen.Open<SoatVePageViewModel>();
        }

        /// <summary>
        /// A code read by the hardware reader.
        /// </summary>
        private static void Read(string code) => MessagingCenter.Send<object, string>(new object(), "qrcode", code);

        [Fact]
        public async Task ValidTicket_ReadByTheCamera_OpensItsDetail()
        {
            using var screen = new SoatVeScreen();
            var vm = await OpenCheck(screen);
            var page = await HeadlessScreen.RunOnUiAsync(() => new SoatVePage { BindingContext = vm });
            var main = Application.Current.MainPage;
            try
            {
                await HeadlessScreen.RunOnUiAsync(() => { Application.Current.MainPage = new NavigationPage(page); page.Scanner(); });
                await SoatVeScreen.Until(() => page.Navigation.NavigationStack.Last() is ZXingScannerPage, "the scanner");
                var logged = screen.App.Next<FinishLogLichSuSoatVeEvent, BackGrndMsg>();
                Assert.True(DeviceCamera.HandInFrame(QrPng(Qr(71000140))));

                var (name, parameters) = await screen.Navigated();
                Assert.Equal("chitietve", name);
                var ve = parameters.GetValue<VerifiedTicket>("ve");
                Assert.Equal(71000140, ve.TicketId);
                Assert.Equal("Người lớn", ve.TenDoiTuong);
                Assert.Equal("Ngồi mềm", ve.TenLoaiCho);
                await logged;
            }
            finally
            {
                await HeadlessScreen.RunOnUiAsync(() => Application.Current.MainPage = main);
            }
        }

        [Fact]
        public async Task UnknownCode_IsNotFound()
        {
            using var screen = new SoatVeScreen();
            await OpenCheck(screen);
            Read("71000140|00000000");
            Assert.Equal("Không tìm thấy thông tin vé trong hệ thống, vui lòng kiểm tra lại!!!", await screen.Toast());
        }

        [Fact]
        public async Task ReturnedTicket_IsRefused()
        {
            using var screen = new SoatVeScreen();
            await OpenCheck(screen);
            Read(Qr(71000142));
            Assert.Equal("Vé đã được trả lại, không còn giá trị sử dụng", await screen.Toast());
        }

        [Fact]
        public async Task TicketOfAnotherTrain_IsWrongInformation_AndLogsNothing()
        {
            using var screen = new SoatVeScreen();
            await OpenCheck(screen);
            bool logged = false;
            screen.App.Events.GetEvent<FinishLogLichSuSoatVeEvent>().Subscribe(_ => logged = true, Prism.Events.ThreadOption.PublisherThread, true);
            Read(Qr(71000103));
            Assert.Equal(WrongInformation, await screen.Toast());
            Assert.False(logged);
            Assert.Empty(screen.Navigation.Done);
        }

        [Theory]
        [InlineData(71000143, 0, " Thời gian soát vé cần trong 2 tiếng trước giờ tàu chạy!")]
        [InlineData(71000146, -1, " Thời gian soát vé đã quá 2 tiếng sau giờ tàu chạy!")]
        public async Task BoardingTimeMoreThanTwoHoursAway_IsWrongInformation(long ticketId, int dayOffset, string why)
        {
            using var screen = new SoatVeScreen();
            await OpenCheck(screen, dayOffset);
            Read(Qr(ticketId));
            Assert.Equal(WrongInformation + why, await screen.Toast());
        }

        /// <summary>
        /// 71000144 was checked before: its pending log takes the outcome of the new check.
        /// </summary>
        [Theory]
        [InlineData(null, ResultCode.OK)]
        [InlineData("1", ResultCode.TicketReturned)]
        public async Task Recheck_SetsTheResultOfThePendingLog(string coach, ResultCode result)
        {
            using var screen = new SoatVeScreen();
            await OpenCheck(screen);
            screen.Config.ToaXeHienTai = coach;
            var log = new ValidationLog { TicketId = 71000144, Result = ResultCode.InValidated };
            screen.App.Data.getListLichSuSoatVeChuaUpload().Add(log);

            Read(Qr(71000144));
            if (coach == null)
                Assert.Equal("chitietve", (await screen.Navigated()).Name);
            else
                Assert.Equal(WrongInformation, await screen.Toast());
            Assert.Equal(result, log.Result);
        }

        [Fact]
        public async Task AtAStationPastTheTicketsDestination_IsWrongInformation()
        {
            using var screen = new SoatVeScreen();
            await screen.LoadTrain("NA1", DateTime.Today);
            var vm = screen.Open<SoatVePageViewModel>();
            vm.SelectedGaIndex = 4;
            Assert.Equal("Vinh", vm.GaHienTaiText);
            Read(Qr(71000140));
            Assert.Equal(WrongInformation, await screen.Toast());
        }

        [Fact]
        public async Task OnBoardCheckerInAnotherCoach_IsWrongInformation()
        {
            using var screen = new SoatVeScreen();
            await screen.LoadTrain("NA1", DateTime.Today);
            screen.Config.ChucDanh = ChucDanh.NVCT;
            var vm = screen.Open<SoatVePageViewModel>();
            vm.SelectedToaXeIndex = 1;
            Read(Qr(71000140));
            Assert.Equal(WrongInformation, await screen.Toast());
        }

        /// <summary>
        /// A grey PNG of the QR code of text, as the camera would see it.
        /// </summary>
        internal static string QrPng(string text)
        {
            var image = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 240, Height = 240 } }.Write(text);
            var raw = new byte[image.Height * (image.Width + 1)];
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    raw[y * (image.Width + 1) + 1 + x] = image.Pixels[(y * image.Width + x) * 4];
            var idat = new MemoryStream();
            using (var zlib = new ZLibStream(idat, CompressionLevel.Fastest, true))
                zlib.Write(raw);
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, image.Width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), image.Height);
            header[8] = 8;
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            foreach (var (type, data) in new[] { ("IHDR", header), ("IDAT", idat.ToArray()), ("IEND", new byte[0]) })
            {
                var chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                uint crc = 0xFFFFFFFF;
                foreach (var b in chunk)
                {
                    crc ^= b;
                    for (int i = 0; i < 8; i++)
                        crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
                var bytes = new byte[4];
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
