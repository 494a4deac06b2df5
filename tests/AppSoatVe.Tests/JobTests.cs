/*
 * End-to-end jobs driven through Phone, which runs the app against a test server reached at
 * `phone.Server.Url`. Calls such as `Until`, `Tap`, `Type`, `Answer`, `Menu` and `Run` each act on
 * the screen and return its text. Each test logs in, loads a train or station, acts as a user
 * would, and then checks the screen text, the app's own state via `Resolve`, or the server's state
 * via `OnServer`. Shared starting states come from helpers that later classes reuse: `OnNA1`,
 * `Cargo`, `ExpiredDuringACall` and `ConfirmedWhileTheServerIsDown`. Where a page needs a role
 * that no login grants, the test writes ChucDanh into the app's config data directly.
 */
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.Server;
using System;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The account jobs on the phone, as a user does them.
    /// </summary>
    public class AccountJobTests
    {
        [Fact]
        public void Login_WithEmptyFields_SaysWhatIsMissing()
        {
            using var phone = new Phone();
            // Waits for the login page, then taps it with both fields left empty; both
            // missing-field messages show at once.
            var screen = phone.Until("ĐĂNG NHẬP");
            screen = phone.Tap("ĐĂNG NHẬP");
            Assert.Contains("Chưa nhập tài khoản đăng nhập", screen);
            Assert.Contains("Chưa nhập mật khẩu đăng nhập", screen);
        }

        [Fact]
        public void Login_WithAWrongPassword_ShowsTheServersRefusal()
        {
            using var phone = new Phone();
            phone.Until("ĐĂNG NHẬP");
            phone.Type("Tài khoản", "soatve01");
            phone.Type("Mật khẩu", "sai-mat-khau");
            phone.Tap("ĐĂNG NHẬP");
            // The app shows the server's refusal text, and the server issued no token.
            phone.Until("Thông tin đăng nhập không chính xác");
            Assert.Empty(phone.OnServer(s => s.Tokens.ToList()));
        }

        [Fact]
        public void Login_OnAnUnknownDevice_OpensFirstTimeVerify_WithARegistrationCode()
        {
            // The argument is the phone's device key, one the server does not know yet.
            using var phone = new Phone("SV-DEVICE-MOI");
            phone.Until("ĐĂNG NHẬP");
            phone.Type("Tài khoản", "soatve01");
            phone.Type("Mật khẩu", "SoatVe@123");
            phone.Tap("ĐĂNG NHẬP");
            // The registration code shown is the name the server gave the newly reported device.
            var screen = phone.Until("DK0001");
            Assert.Contains("cung cấp mã đăng ký thiết bị", screen);
            Assert.Equal("DK0001", phone.OnServer(s => s.InformedDevices.Single(x => x.DeviceKey == "SV-DEVICE-MOI").DeviceName));
        }

        [Fact]
        public void Login_AsTrainStaff_OpensTheDataLoad_OnASessionOfTheServer()
        {
            using var phone = new Phone();
            // LoginAs defaults to soatve01 and lands on the data load page, which asks for the
            // departure date.
            var screen = phone.LoginAs();
            Assert.Contains("Ngày xuất phát", screen);
            // The server holds exactly one token, and it belongs to soatve01.
            Assert.Equal("soatve01", phone.OnServer(s => s.Tokens.Values.Single().User.UserName));
            Assert.Equal(ChucDanh.SoatVeTau, phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh);
        }

        [Fact]
        public void Relaunch_RestoresTheSession_WithoutTheLogin()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Relaunch();
            // The relaunched app goes straight to the train entry page.
            var screen = phone.Until("Nhập mác tàu");
            Assert.DoesNotContain("ĐĂNG NHẬP", screen);
            // Still a single token, so the relaunch made no new login.
            Assert.Single(phone.OnServer(s => s.Tokens.ToList()));
            // App sets LAI_TAU on a restored session, as written.
            Assert.Equal(ChucDanh.LAI_TAU, phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh);
        }

        [Fact]
        public void ChangePassword_FromTheSettings_TheServerTakesTheNewOne()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Menu("Thiết lập");
            phone.Tap("Đổi mật khẩu");
            phone.Type("Mật khẩu hiện tại", "SoatVe@123");
            // The new-password field is found by its parenthesised label.
            phone.Type("(Mật khẩu mới)", "MatKhau@456");
            phone.Type("Nhập lại mật khẩu mới", "MatKhau@456");
            phone.Tap("ĐỒNG Ý");
            phone.Answer("Tiếp tục");
            phone.Until("Thay đổi mât khẩu thành công");
            // The seeded user's password on the server becomes the new one.
            Assert.Equal("MatKhau@456", phone.OnServer(s => s.Seed.Users.Single(x => x.UserName == "soatve01").Password));
        }

        [Fact]
        public void AccountDetail_SavesTheNameAndPhoneOnTheServer()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Menu("Tài khoản");
            // The name field is found by its current text, the seeded full name, and replaced.
            phone.Type("Trần Thị Bình", "Trần Bình");
            phone.Type("Số điện thoại", "0912 345 678");
            phone.Tap("LƯU");
            phone.Answer("Đồng ý");
            phone.Until("Cập nhật thông tin tài khoản thành công.");
            // Profiles on the server are keyed by user name.
            var profile = phone.OnServer(s => s.Profiles["soatve01"]);
            Assert.Equal(("Trần Bình", "0912 345 678"), (profile.TenNV, profile.DienThoai));
        }

        [Fact]
        public void AccountPhoto_PickedInTheGallery_IsUploadedAndShown()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Menu("Tài khoản");
            var png = PhotoTests.Png();
            phone.Tap("[tap] image");
            // Choosing "Thoát" closes the choice, and within 500 ms no gallery intent is raised.
            phone.Answer("Thoát");
            Assert.DoesNotContain("GET_CONTENT", phone.Run("wait 500"));
            phone.Tap("[tap] image");
            phone.Answer("Thư viện");
            phone.Until("act=android.intent.action.GET_CONTENT");
            // The gallery command hands the PNG to the pending pick; the bytes at the uploaded URL
            // must equal the file's bytes.
            phone.Run("gallery " + png);
            Assert.Equal(System.IO.File.ReadAllBytes(png), new HttpClient().GetByteArrayAsync(PhotoTests.Uploaded(phone)).Result);
        }

        /// <summary>soatve01's session ends on the server; a catalogue load in the settings then brings the Login page
        /// back, its notice closed.</summary>
        internal static Phone ExpiredDuringACall()
        {
            var phone = new Phone();
            phone.LoginAs();
            // Clearing the server's tokens under its lock ends the session on the server while the
            // app still holds it.
            lock (phone.Server.State.Lock) phone.Server.State.Tokens.Clear();
            phone.Menu("Thiết lập");
            phone.Tap("Nạp danh mục đối tượng");
            phone.Until("Phiên đăng nhập đã hết hạn. Vui lòng đăng nhập lại");
            phone.Answer("Đóng thông báo");
            return phone;
        }

        [Fact]
        public void Logout_OnAnExpiredSession_AsAnotherUser_AsksToLogOut()
        {
            using var phone = ExpiredDuringACall();
            // The user field is found by its pre-filled value and replaced with a second user.
            phone.Type("soatve01", "soatve02");
            phone.Type("Mật khẩu", "SoatVe@123");
            phone.Tap("ĐĂNG NHẬP");
            var screen = phone.Until("alert:");
            // "Đăng xuất" logs out and then kills the process, as written: the dialog is left open.
            Assert.Contains("cần phải đăng xuất khỏi ứng dụng", screen);
            // Both buttons of the logout prompt are on screen.
            Assert.Contains("[Đăng xuất] [Không]", screen);
        }
    }

    public class CheckJobTests
    {
        /// <summary>
        /// The QR text is the ticket id, a pipe, then the server's checksum for that id.
        /// </summary>
        internal static string Qr(long ticketId) => ticketId + "|" + ServerState.CheckSumOf(ticketId);

        /// <summary>A checker logged in with NA1 of today loaded (it leaves five minutes after the server started).</summary>
        internal static Phone OnNA1()
        {
            var phone = new Phone();
            phone.LoginAs();
            // NA1 of today is loaded as the default train checker.
            phone.LoadTrain("NA1");
            return phone;
        }

        [Fact]
        public void LoadTrain_AsTrainStaff_BringsItsTicketsAndRoute()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.LoadTrain("SE1");
            var screen = phone.Run("menu");
            // The menu header names the loaded train and today's date.
            Assert.Contains("Tàu SE1 - " + DateTime.Today.ToString("dd/MM/yyyy"), screen);
            var data = phone.Resolve<ICommonDataService>();
            Assert.Equal(18, data.getListTicket().Count);
            // The route runs from HNO to SGO.
            Assert.Equal(("HNO", "SGO"), (data.getListHanhTrinh().First().MaGa, data.getListHanhTrinh().Last().MaGa));
        }

        [Fact]
        public void LoadStation_AsStationStaff_BringsTheStationsTrains()
        {
            using var phone = new Phone();
            // A station staff login, who picks a station rather than a train.
            phone.LoginAs("nvga01", "NhanVienGa@123", "NV Ga");
            phone.Type("Nhập mã hoặc tên ga", "vinh");
            phone.Tap("Vinh");
            phone.Tap("[tap] Nạp dữ liệu");
            phone.Answer("Tiếp tục");
            Assert.DoesNotContain("Lỗi hệ thống", phone.Until("Cập nhật dữ liệu thành công."));
            Assert.Contains("Ga Vinh", phone.Run("menu"));
            var data = phone.Resolve<ICommonDataService>();
            // The station load brings the three trains that stop at Vinh, and a single ticket.
            Assert.Equal(new[] { "NA1", "SE1", "SE2" }, data.getListMacTau().Select(x => x.MacTau).OrderBy(x => x));
            Assert.Equal(71000121, Assert.Single(data.getListTicket()).TicketId);
        }

        [Fact]
        public void ScanValidTicket_ShowsItsDetail_AndTheServerGetsTheCheck()
        {
            using var phone = OnNA1();
            phone.Menu("Soát vé");
            // The scan command feeds the QR text to the check page as if it had been scanned.
            phone.Run("scan " + Qr(71000140));
            var screen = phone.Until("Vé 71000140");
            Assert.Contains("Họ và tên: Nông Văn Khải", screen);
            phone.Tap("Xác nhận soát vé");
            phone.Until("toast: Xác nhận soát vé thành công");
            // The upload happens after the toast, so the server's logs are polled rather than read
            // once.
            phone.UntilTrue(() => phone.OnServer(s => s.ValidationLogs.Any(x => x.TicketId == 71000140)), "the check on the server");
        }

        [Fact]
        public void ScanTicketOfAnotherTrain_IsWrongInformation_AndNotLogged()
        {
            using var phone = OnNA1();
            phone.Menu("Soát vé");
            // Ticket 71000103 is not on NA1, so its valid code is rejected.
            phone.Run("scan " + Qr(71000103));
            var screen = phone.Until("toast: Vé sai thông tin. Vui lòng kiểm tra lại");
            // An empty command returns the current screen, which must not show the ticket's
            // detail.
            Assert.DoesNotContain("Vé 71000103", phone.Run(""));
            Assert.DoesNotContain(phone.OnServer(s => s.ValidationLogs.ToList()), x => x.TicketId == 71000103);
        }

        /// <summary>The check page's camera is there for NVCT/NVSXCK/NVSoatVeHanhLy, a role no login sets: it is set
        /// in the app's data as the data would hold it.</summary>
        private static Phone CameraOnNA1()
        {
            var phone = OnNA1();
            // Set after the train load, so the load cannot overwrite it.
            phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh = ChucDanh.NVCT;
            phone.Menu("Soát vé");
            phone.Tap("btn_camera");
            // Waits until the page reports it is scanning from the camera.
            phone.Until("scanning (camera FILE)");
            return phone;
        }

        [Fact]
        public void CameraFrameOfAValidTicket_ShowsItsDetail()
        {
            using var phone = CameraOnNA1();
            // TicketCheckTests.QrPng renders the QR text into an image that is fed in as a camera
            // frame.
            phone.Run("camera " + TicketCheckTests.QrPng(Qr(71000140)));
            var screen = phone.Until("Vé 71000140");
            Assert.Contains("Loại chỗ: Ngồi mềm", screen);
        }

        [Fact]
        public void CameraFrameOfAnUnknownCode_IsNotFound()
        {
            using var phone = CameraOnNA1();
            // The id is real but the checksum is wrong, so no ticket matches.
            phone.Run("camera " + TicketCheckTests.QrPng("71000140|00000000"));
            phone.Until("toast: Không tìm thấy thông tin vé trong hệ thống, vui lòng kiểm tra lại!!!");
        }

        [Fact]
        public void SearchedTicket_OpensItsDetail_WhoseConfirmationReachesTheServer()
        {
            using var phone = OnNA1();
            phone.Menu("Soát vé");
            phone.Tap("icon_search");
            // Searches by booking code; the passenger's name then appears in the results.
            phone.Type("Mã đặt chỗ, giấy tờ", "NA1K3P");
            phone.Run("tap 3");
            phone.Until("Nông Văn Khải");
            phone.Tap("Nông Văn Khải");
            phone.Until("Vé 71000140");
            phone.Tap("Xác nhận soát vé");
            phone.Until("toast: Xác nhận soát vé thành công");
            // After confirming, the detail shows who checked the ticket and where.
            phone.Until("soatve01, Trên tàu");
            // The server's log carries the checking user.
            phone.UntilTrue(() => phone.OnServer(s => s.ValidationLogs.Any(x => x.TicketId == 71000140 && x.UserName == "soatve01")), "the check on the server");
        }
    }

    public class TrainJobTests
    {
        private static Phone Logged(string macTau, string user = "soatve01", string password = "SoatVe@123")
        {
            var phone = new Phone();
            phone.LoginAs(user, password);
            // Logs in and loads the given train with that account.
            phone.LoadTrain(macTau);
            return phone;
        }

        [Fact]
        public void PhotoForACheck_IsUploaded_AndKeptInTheConfirmedCheck()
        {
            using var phone = CheckJobTests.OnNA1();
            phone.Menu("Soát vé");
            phone.Run("scan " + CheckJobTests.Qr(71000140));
            phone.Until("Vé 71000140");
            phone.Tap("Chụp ảnh giấy tờ");
            phone.Answer("Chụp ảnh mới");
            // Waits for the camera intent before feeding the frame that becomes the photo.
            phone.Until("act=android.media.action.IMAGE_CAPTURE");
            phone.Run("camera " + TicketCheckTests.QrPng("giay to"));
            // The first photo's URL, so the second can be told apart on screen.
            string first = PhotoTests.Uploaded(phone);
            // A second photo before the check is confirmed: both go with it.
            phone.Tap("Chụp ảnh giấy tờ");
            phone.Answer("Chụp ảnh mới");
            phone.Until("act=android.media.action.IMAGE_CAPTURE");
            phone.Run("camera " + TicketCheckTests.QrPng("giay to 2"));
            // The second photo shows once a server image link is present and the first link is
            // gone.
            phone.Until(s => s.Contains("[tap] image " + phone.Server.Url) && !s.Contains(first), "the second photo");
            phone.Tap("Xác nhận soát vé");
            phone.UntilTrue(() => phone.OnServer(s => s.ValidationLogs.Any(x => x.TicketId == 71000140 && x.PictureUrl != null)), "the check with its photo on the server");
            // The confirmed log's PictureUrl holds both links joined by ';', and each points at
            // the server.
            var links = phone.OnServer(s => s.ValidationLogs.Single(x => x.TicketId == 71000140).PictureUrl).Split(';');
            Assert.Equal(2, links.Length);
            Assert.All(links, link => Assert.StartsWith(phone.Server.Url, link));
            phone.Tap("Chụp ảnh giấy tờ");
            // Opening the photo action again offers viewing both photos.
            phone.Until("[Xem ảnh đã chụp (2 ảnh)]");
        }

        [Fact]
        public void SeatMap_ShowsTheCoachAndItsRidersAtTheStationChosen()
        {
            using var phone = CheckJobTests.OnNA1();
            phone.Menu("Sơ đồ toa");
            // Coach 1's header with its rider count at the station chosen by default.
            var screen = phone.Until("NA1 (SL HK 5/884 - P0) - Toa 1 (SL HK 1/64)");
            Assert.Contains("11.1 1 | 2 | 3 |", screen);
            // Choosing VIN drops coach 1's count from 1/64 to 0/64, so the counts depend on the
            // chosen station.
            Assert.Contains("NA1 (SL HK 5/884 - P0) - Toa 1 (SL HK 0/64)", phone.Tap("VIN"));
            // Back to HNO, where the seat's rider is aboard.
            phone.Tap("HNO");
            // Seat 3 of coach 1.
            phone.Run("tap 11.1.3");
            Assert.Contains("Chỗ số: 3", phone.Until("Vé 71000140"));
        }

        /// <summary>NA1's ticket 71000140 checked and confirmed while the server can't be reached; returns the
        /// server's address, to be put back.</summary>
        internal static string ConfirmedWhileTheServerIsDown(Phone phone)
        {
            phone.Menu("Soát vé");
            phone.Run("scan " + CheckJobTests.Qr(71000140));
            phone.Until("Vé 71000140");
            // Saves the configured server address so the caller can restore it.
            string server = Infra.Common.Config.Configuration.Server;
            // Pointed at an address the upload cannot reach just before confirming, so the scan
            // and detail still came from the real server.
            Infra.Common.Config.Configuration.Server = "http://127.0.0.1:9/";
            phone.Tap("Xác nhận soát vé");
            return server;
        }

        [Fact]
        public void History_SendsAPendingCheck()
        {
            using var phone = CheckJobTests.OnNA1();
            string server = ConfirmedWhileTheServerIsDown(phone);
            phone.Menu("Lịch sử soát vé");
            // The history page reports that the server cannot be reached.
            var screen = phone.Until("Không kết nối được với máy chủ");
            // The app's own upload gives up after its retries.
            phone.UntilTrue(() => !phone.Resolve<ICommonDataService>().getListLichSuSoatVeChuaUpload().Single().Uploaded, "the failed upload");
            // One check is waiting to be sent.
            Assert.Contains("[label] 1", screen);
            Assert.DoesNotContain(phone.OnServer(s => s.ValidationLogs.ToList()), x => x.TicketId == 71000140);
            // The server is restored before the manual send.
            Infra.Common.Config.Configuration.Server = server;
            screen = phone.Tap("GỬI VỀ MÁY CHỦ");
            // After sending, no check is left pending, and the server holds exactly one log.
            phone.Until("[label] 0");
            Assert.Single(phone.OnServer(s => s.ValidationLogs.ToList()), x => x.TicketId == 71000140);
        }


        [Fact]
        public void CheckRequests_ListsThePendingOnes_AndOneOpensItsTicket()
        {
            using var phone = Logged("SE1");
            // The list loads for SoatVe/SoatVeCua, roles no login sets: set in the app's data as the data would hold it.
            phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh = ChucDanh.SoatVe;
            phone.Menu("Yêu cầu soát vé");
            // The server holds two open requests for SE1, and the menu shows the same count.
            phone.Until("[list] 2 items");
            Assert.Contains("Yêu cầu soát vé mới: 2", phone.Run("menu"));
            phone.Run("menu");
            // Opens the request's ticket detail.
            phone.Tap("Vé số: 71000111");
            var screen = phone.Until("Vé 71000111");
            Assert.Contains("Họ và tên: Dương Minh Khoa", screen);
            // Both are answered meanwhile; back on the list (the device's Back), none is left.
            phone.OnServer(s => { s.Seed.CheckRequests.ForEach(x => x.TrangThai = 1); return 0; });
            phone.Run("back");
            // The device's Back reloads the list from the server, which now has none open.
            screen = phone.Until("Hiện không có yêu cầu soát vé nào");
            Assert.Contains("[list] 0 items", screen);
        }

        [Fact]
        public void CrewAssignment_TheTrainChiefGivesATask()
        {
            using var phone = Logged("SE1", "truongtau01", "TruongTau@123");
            // Only the train chief (TRUONGTAU) assigns, a role no login sets: set in the app's data as the data would hold it.
            phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh = ChucDanh.TRUONGTAU;
            // Nothing in the app loads the task catalogue (reported): loaded through the app's own service.
            phone.Resolve<ICommonService>().GetListCongViecAsync().Wait();
            phone.Menu("Phân công làm việc");
            phone.Until("[tap] Lê Văn Cường");
            phone.Tap("[tap] Lê Văn Cường");
            // The chosen task then shows on the member's row.
            phone.Answer("Trực toa hàng");
            phone.Until("Lê Văn Cường | image ic_search_result_plan | Trực toa hàng");
            phone.Tap("Phân công công việc");
            phone.Answer("Có");
            phone.Until("toast: Phân công công việc cho danh sách nhân viên thành công");
            // Reads the crew of SE1 with Day 0 and the member the screen showed as Lê Văn Cường.
            var member = phone.OnServer(s => s.Seed.Crews.First(x => x.MacTau == "SE1" && x.Day == 0).Members.Single(x => x.UserName == "soatve02"));
            // The server records the task id and the chief who gave it.
            Assert.Equal(((short?)3, "truongtau01"), (member.DMCongViecID, member.NguoiPhanCong));
        }

        [Fact]
        public void Settings_SoundAndFetchInterval()
        {
            using var phone = Logged("SE1");
            phone.Menu("Thiết lập");
            // Turning sound on changes the button to the turn-off label.
            phone.Tap("Bật tiếng soát vé");
            phone.Tap("Chu kỳ cập nhật dữ liệu");
            phone.Answer("15 phút");
            var screen = phone.Until("Chu kỳ cập nhật dữ liệu | 15 phút");
            Assert.Contains("Tắt tiếng soát vé", screen);
            var config = phone.Resolve<ICommonDataService>().GetConfigData();
            // The interval is stored in minutes and sound is on.
            Assert.Equal((15, true), (config.FetchingInterval, config.IsSound));
        }

        [Fact]
        public void Timetable_ShowsTheRunsBetweenTheRouteEnds()
        {
            using var phone = Logged("SE1");
            phone.Menu("Giờ tàu giá vé");
            // The timetable URL takes the route's first and last station codes and today's date.
            var url = phone.Server.Url + "web/giotau/HNO/SGO/" + DateTime.Today.ToString("yyyy-MM-dd");
            phone.Until("[web] " + url);
            Assert.Contains("<td>SE1</td><td>" + DateTime.Today.ToString("dd/MM") + " 19:25</td>", new HttpClient().GetStringAsync(url).Result);
            // A route of its two ends alone.
            var route = phone.Resolve<ICommonDataService>().getListHanhTrinh();
            // The stops are copied with ToList first, since removing from the list while
            // enumerating it would throw.
            foreach (var stop in route.Where(x => x.MaGa != "HNO" && x.MaGa != "VIN").ToList()) route.Remove(stop);
            phone.Menu("Giờ tàu giá vé");
            // With HNO and VIN left as the route's ends, the URL follows them.
            phone.Until("[web] " + phone.Server.Url + "web/giotau/HNO/VIN/" + DateTime.Today.ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void TicketsByStation_OpensTheSeatsLeftAtTheStation()
        {
            using var phone = Logged("SE1");
            phone.Menu("Vé còn tàu ga");
            phone.Run("pick 3 Vinh");
            // The seats-left page is opened for the chosen station, the train and today's date.
            var url = phone.Server.Url + "web/vecon?ga=VIN&mactau=SE1&ngayxp=" + DateTime.Today.ToString("yyyy-MM-dd");
            phone.Tap("Xem");
            phone.Until("device: open " + url);
            // The page lists each seat type with its figures.
            Assert.Contains("<tr><td>1</td><td>NgoiMemA2T80L</td><td>80</td><td>2</td><td>78</td></tr>", new HttpClient().GetStringAsync(url).Result);
        }

        [Fact]
        public void SupplementaryReceipt_FoundByItsNumber()
        {
            using var phone = Logged("SE1");
            phone.Menu("Vé bổ sung");
            // Searches receipts by number.
            phone.Type("Nhập mã biên nhận", "5001");
            phone.Tap("icon_search");
            var screen = phone.Until("BIÊN LAI THU TIỀN VÉ BỔ SUNG");
            Assert.Contains("Nguyễn Văn Hùng", screen);
            Assert.Contains("Một trăm năm mươi nghìn đồng", screen);
            // The receipt shows the amount in words and the train with its date and time.
            Assert.Contains("Tàu SE1, ngày " + DateTime.Today.ToString("dd/MM/yyyy") + " 21:10", screen);
        }
    }

    public class CargoJobTests
    {
        /// <summary>Each report, opened from the report list over SE1 of today as a checker loads it, shows its figures.</summary>
        [Theory]
        [InlineData("Báo cáo đoàn tàu tổng hợp", "Tổng | 14737 | 3 | 16 | 18.75 | 11695000")]
        [InlineData("Báo cáo đoàn tàu theo ga", "-- Tổng | 12718 | 13 | 10584000 --")]
        [InlineData("Báo cáo hành khách lên xuống tàu", "Tổng | 13 | 0")]
        [InlineData("Báo cáo doanh thu đoàn tàu theo ga", "Vinh | 12 | 13809 | 11259000")]
        [InlineData("Báo cáo đối tượng hành khách trên tàu", "Tổng | 8")]
        [InlineData("Báo cáo loại chỗ hành khách trên tàu", "AnLT1 | Nằm khoang 4 điều hòa tầng 1 | 2")]
        public void Report_ShowsItsFigures(string report, string row)
        {
            using var phone = new Phone();
            phone.LoginAs();
            // SE1 is loaded by the default checker, whose data the reports total.
            phone.LoadTrain("SE1");
            phone.Menu("Báo cáo");
            phone.Tap(report);
            // Waits until the report's row with the expected figures is shown.
            phone.Until(row);
        }

        [Fact]
        public void MealsReport_ForTheCrewAssistant()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.LoadTrain("SE1");
            // The meals are counted for TroLyDoanTau/Canbohanhtrinh, roles no login sets: set in the app's data as
            // the data would hold it.
            phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh = ChucDanh.TroLyDoanTau;
            phone.Menu("Báo cáo");
            phone.Tap("Báo cáo suất ăn trên đoàn tàu");
            // Meals are listed by sitting and date, with a total.
            var screen = phone.Until("Tổng | 11");
            Assert.Contains("Tối " + DateTime.Today.ToString("dd/MM"), screen);
            Assert.Contains("Tổng | 11", screen);
        }

        /// <summary>The train chief with SE1 loaded, in a luggage role (TieuTruong) that no login sets: set in the app's
        /// data as the data would hold it. The luggage pages pick SE1 of yesterday, the first run they list.</summary>
        internal static Phone Cargo()
        {
            var phone = new Phone();
            phone.LoginAs("truongtau01", "TruongTau@123");
            phone.LoadTrain("SE1");
            // Set after the train load, so the load cannot reset it.
            phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh = ChucDanh.TieuTruong;
            return phone;
        }

        /// <summary>Opens the luggage check and taps CHECKIN or CHECKOUT once the page has its train list (the list
        /// comes from the server after the page opens; before it, the page asks for a train).</summary>
        internal static void LuggageCheck(Phone phone, string direction)
        {
            phone.Menu("Kiểm soát hành lý");
            phone.Until("Chọn thông tin tàu: SE1");
            phone.Tap(direction);
        }

        /// <summary>
        /// Finds the server's luggage item by id.
        /// </summary>
        private static AppSoatVe.Server.SeedKienHang Item(Phone phone, int id) => phone.OnServer(s => s.Seed.KienHang.Single(x => x.KienHangID == id));

        [Fact]
        public void LuggageLabels_CheckedInOntoTheTrain_AndCheckedOut()
        {
            using var phone = Cargo();
            LuggageCheck(phone, "CHECKIN");
            phone.Run("camera " + TicketCheckTests.QrPng("5108"));
            // The checked-in label's row shows today's date and the on-board status.
            Assert.Contains("5108 | " + DateTime.Today.ToString("dd/MM/yyyy"), phone.Until("Lên tàu"));
            // The row's status icon: a tick (Sent).
            phone.Until(s => s.Split('\n').Any(x => x.Contains("5108 |") && x.Contains("| \uf00c")), "the label sent");
            // The server marks the item as on the train.
            phone.UntilTrue(() => Item(phone, 5108).Kieu == (int)LoaiLayDs.TrenTau, "5108 on board");
            LuggageCheck(phone, "CHECKOUT");
            phone.Run("camera " + TicketCheckTests.QrPng("5104"));
            // Checking out 5104 moves it off the train on the server.
            phone.UntilTrue(() => Item(phone, 5104).Kieu == (int)LoaiLayDs.DenKeHang, "5104 off the train");
        }

        [Fact]
        public void LuggageList_ByDropOffStationWithTotals_AndAnItemRefused()
        {
            using var phone = Cargo();
            phone.Menu("Hành lý trên tàu");
            // Items are grouped by drop-off station, with per-station totals.
            var screen = phone.Until("Cộng Quảng Ngãi | 76 | 490.000");
            Assert.Contains("84 kg", screen);
            Assert.Contains("560.000 đ", screen);
            // Phone.Number gives the list position of the row with that text; ".1" opens its first
            // action, the refusal.
            phone.Run("tap " + phone.Number("Xe đạp điện") + ".1");
            phone.Type("Nhập ghi chú từ chối", "Bao bì rách");
            phone.Tap("Xác nhận");
            phone.Answer("Có");
            // The refusal and its note reach the server's item.
            phone.UntilTrue(() => Item(phone, 5109).TauDaXN == (int)HangHoaTauDaXN.TuChoi, "the refusal on the server");
            Assert.Equal("Bao bì rách", Item(phone, 5109).GhiChu);
        }

        [Fact]
        public void ParcelOrders_ByStationWithTotals_AndAnOrderRefused()
        {
            using var phone = Cargo();
            phone.Menu("Thông tin hàng lẻ");
            // Orders are listed by station with totals; the order row is named by its id and
            // customer.
            var screen = phone.Until("7101 - Công ty TNHH Minh Phát");
            Assert.Contains("Cộng Hà Nội | 30 | 380.000", screen);
            phone.Run("tap " + phone.Number("7101 - Công ty") + ".1");
            phone.Type("Nhập ghi chú từ chối", "Khách hủy gửi");
            phone.Tap("Xác nhận");
            phone.Answer("Có");
            // The server's order is fetched once, and its fields are then polled.
            var order = phone.OnServer(s => s.Seed.DonHang.Single(x => x.DonHangID == 7101));
            phone.UntilTrue(() => order.TauDaXN == (int)HangHoaTauDaXN.TuChoi, "the refusal on the server");
            Assert.Equal("Khách hủy gửi", order.GhiChu);
        }
    }

    public class AppJobTests
    {
        /// <summary>The store holds version (the app is 4.6.0) when the app starts.</summary>
        private static Phone WithStoreVersion(string version) => new Phone(serverSetup: s => s.Seed.StoreVersions["vn.appsoatve"] = version);

        [Fact]
        public void VersionCheck_ANewerMinorVersionDemandsTheUpdate()
        {
            using var phone = WithStoreVersion("4.7.0");
            // With a newer minor version, the app shows an update alert at start.
            var screen = phone.Until("alert:");
            // Its only button opens the store and then kills the process, as written: it is left unanswered.
            Assert.Contains("alert: Thông báo cập nhật ứng dụng - Phiên bản ứng dụng hiện tại 4.6.0 đã hết hạn sử dụng.", screen);
            Assert.Contains("Vui lòng tải phiên bản mới 4.7.0 từ chợ ứng dụng.", screen);
            Assert.Contains("[Tải phiên bản mới]", screen);
        }

        [Fact]
        public void VersionCheck_ANewerPatchIsOffered_AndCanWait()
        {
            using var phone = WithStoreVersion("4.6.1");
            // With a newer patch, the app offers the update as an alert.
            var screen = phone.Until("alert:");
            Assert.Contains("Đã có phiên bản 4.6.1 trên chợ ứng dụng (phiên bản hiện tại đang sử dụng: 4.6.0)", screen);
            // "Để sau" closes the alert and the app goes on to login.
            screen = phone.Answer("Để sau");
            Assert.DoesNotContain("alert:", screen);
            Assert.Contains("Nhập mác tàu", phone.LoginAs());
        }

        /// <summary>App's fetch timer (private: nothing on screen shows it, and it ticks only every few minutes).</summary>
        private static System.Timers.Timer FetchTimer()
            => (System.Timers.Timer)typeof(App).GetProperty("_timerNapDuLieu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Xamarin.Forms.Application.Current);

        [Fact]
        public void BackgroundLoad_StopsWhileAsleep_AndGoesOnAfterResume()
        {
            using var phone = CheckJobTests.OnNA1();
            var timer = FetchTimer();
            // The timer runs every 5 × 60 × 1000 = 300000 ms, that is every five minutes.
            Assert.Equal((true, 5 * 60 * 1000.0), (timer.Enabled, timer.Interval));
            // Sleep stops the timer and resume starts it again.
            phone.Run("sleep");
            Assert.False(timer.Enabled);
            phone.Run("resume");
            Assert.True(timer.Enabled);
            // The load Android starts in the background.
            phone.Run("startservice vn.pelrovio.staffterminal.FetchDataService");
            phone.Until("toast: Cập nhật dữ liệu thành công.");
            // IsFetching turns false once the load ends.
            phone.UntilTrue(() => !phone.Resolve<ICommonDataService>().GetConfigData().IsFetching, "the load's end");
        }

        [Fact]
        public void UploadService_SendsAPendingCheckOnce()
        {
            using var phone = CheckJobTests.OnNA1();
            // The app's own upload gives up.
            string server = TrainJobTests.ConfirmedWhileTheServerIsDown(phone);
            // The live pending list, watched while the app's own upload runs.
            var pending = phone.Resolve<ICommonDataService>().getListLichSuSoatVeChuaUpload();
            // Uploaded turns true while the upload is attempted, and false again once it fails.
            phone.UntilTrue(() => pending.Count == 1 && pending[0].Uploaded, "the upload");
            phone.UntilTrue(() => !pending[0].Uploaded, "the failed upload");
            Infra.Common.Config.Configuration.Server = server;
            // Android starts the upload service twice in a row.
            phone.Run("startservice vn.pelrovio.staffterminal.UploadValidationLogService");
            // Two starts in a row must still send the check only once.
            phone.Run("startservice vn.pelrovio.staffterminal.UploadValidationLogService");
            phone.UntilTrue(() => pending.Count == 0, "the upload by the service");
            // Gives a late second send time to arrive before the server is checked for a single
            // log.
            phone.Run("wait 1000");
            Assert.Single(phone.OnServer(s => s.ValidationLogs.ToList()), x => x.TicketId == 71000140);
        }

        /// <summary>What the adapter publishes when a call finds the server down, then when one gets through.</summary>
        [Fact]
        public void ServerBackAfterItWasDown_IsShownOnTheStatusBar()
        {
            using var phone = new Phone();
            phone.LoginAs();
            var appEvent = phone.Resolve<Prism.Events.IEventAggregator>().GetEvent<Infra.Common.Events.AppEvent>();
            // Publishes a server error on the app event, as the adapter does when the server is
            // down.
            appEvent.Publish(new Infra.Common.Events.AppEventData { Action = (int)Infra.Common.Api.ResponseErrorType.ServerError, Message = "Connection end by server" });
            phone.Until("Không kết nối được với máy chủ");
            // A NoMoreError event brings the connected message to the status bar.
            appEvent.Publish(new Infra.Common.Events.AppEventData { Action = (int)Infra.Common.Api.ResponseErrorType.NoMoreError, Message = "No more error" });
            phone.Until("Đã kết nối máy chủ thành công");
        }

        [Fact]
        public void BackTwiceOnTheFirstPage_LeavesTheApp()
        {
            using var phone = new Phone();
            phone.LoginAs();
            // The first Back only warns that another press exits.
            Assert.Contains("toast: Ấn lần nữa để thoát", phone.Run("back"));
            // The second Back finishes the activity.
            Assert.Contains("activity finished", phone.Run("back"));
        }
    }
}
