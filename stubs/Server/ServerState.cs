// Stand-in for the railway's backend servers: the data they hold, loaded from data.json at each
// start. Trip dates in data.json are day offsets from the server's today, so the data fits any day.
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using Infra.Common.Form.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace AppSoatVe.Server
{
    public class ServerState
    {
        /// <summary>
        /// Every change and read of the lists below goes under this lock.
        /// </summary>
        public readonly object Lock = new object();

        public DateTime Today { get; private set; }
        /// <summary>
        /// When the server started, to the minute; the runs of a train with DepartsInMinutes are
        /// timed from it.
        /// </summary>
        public DateTime Started { get; private set; }
        public SeedData Seed { get; private set; }
        public List<DMTicket> Tickets { get; } = new List<DMTicket>();
        public List<ValidationLog> ValidationLogs { get; } = new List<ValidationLog>();
        public Dictionary<string, IssuedToken> Tokens { get; } = new Dictionary<string, IssuedToken>();
        /// <summary>
        /// Devices that asked to be registered, named by the registration code they were given.
        /// </summary>
        public List<SeedDevice> InformedDevices { get; } = new List<SeedDevice>();
        public Dictionary<string, NhanVienModel> Profiles { get; } = new Dictionary<string, NhanVienModel>();
        /// <summary>
        /// Push token of each device ("deviceId@app").
        /// </summary>
        public Dictionary<string, string> PushTokens { get; } = new Dictionary<string, string>();

        public static ServerState Load()
        {
            using (var stream = typeof(ServerState).Assembly.GetManifestResourceStream("data.json"))
            using (var reader = new StreamReader(stream))
            {
                var seed = JsonSerializer.Deserialize<SeedData>(reader.ReadToEnd(), new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
                return new ServerState(seed, DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified));
            }
        }

        private ServerState(SeedData seed, DateTime today)
        {
            Seed = seed;
            Today = today;
            Started = today.Add(TimeSpan.FromMinutes(Math.Floor(DateTime.Now.TimeOfDay.TotalMinutes)));
            foreach (var t in seed.Tickets)
                Tickets.Add(MakeTicket(t));
            foreach (var l in seed.ValidationLogs)
            {
                var ticket = Tickets.First(x => x.TicketId == l.TicketId);
                ValidationLogs.Add(new ValidationLog
                {
                    Id = ValidationLogs.Count + 1,
                    TicketId = l.TicketId,
                    QRCode = ticket.GetQRCode(),
                    Method = (ValidatedMethod)l.CheckType,
                    CheckType = (CheckType)l.CheckType,
                    Result = ResultCode.Success,
                    ThoiGianSoat = ticket.NgayGioDi.AddMinutes(l.MinutesAfterDeparture),
                    UserName = l.UserName,
                    DeviceId = Seed.Devices.First().DeviceKey,
                    Location = l.MaGa == null ? ValidationLocation.Train : ValidationLocation.Station,
                    MaGa = l.MaGa ?? "",
                    Direction = MovingDirection.In,
                    Uploaded = true
                });
            }
        }

        public SeedTrain Train(string macTau) => Seed.Trains.FirstOrDefault(x => string.Equals(x.MacTau, macTau, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The departure day of the train run the offset names.
        /// </summary>
        public DateTime Day(int offset) => Today.AddDays(offset);

        /// <summary>
        /// When a train that leaves its origin on day ngayXP is at a stop.
        /// </summary>
        public static DateTime TimeAt(DateTime ngayXP, SeedStop stop) =>
            ngayXP.AddDays(stop.Day).Add(TimeSpan.ParseExact(stop.Time, @"hh\:mm", CultureInfo.InvariantCulture));

        /// <summary>
        /// When the run of the train that leaves its origin on day ngayXP is at a stop; a train
        /// with DepartsInMinutes leaves that long after the server started, on each day.
        /// </summary>
        public DateTime StopTime(SeedTrain train, DateTime ngayXP, SeedStop stop) => train.DepartsInMinutes == null ? TimeAt(ngayXP, stop)
            : Started.AddMinutes(train.DepartsInMinutes.Value).AddDays((ngayXP.Date - Today).Days + stop.Day)
                .Add(TimeSpan.ParseExact(stop.Time, @"hh\:mm", CultureInfo.InvariantCulture));

        /// <summary>
        /// Parses the train key "MACTAU@yyyy-MM-dd". The train part may be empty (station staff hold no train): it
        /// names no train.
        /// </summary>
        public static bool ParseTrainKey(string key, out string macTau, out DateTime ngayXP)
        {
            var parts = (key ?? "").Split('@');
            macTau = parts[0];
            ngayXP = default(DateTime);
            return parts.Length == 2
                && DateTime.TryParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out ngayXP);
        }

        /// <summary>
        /// The check value in a ticket's QR code.
        /// </summary>
        public static string CheckSumOf(long ticketId) => InitMD5Converter.CreateMD5("ticket:" + ticketId).Substring(0, 8).ToUpperInvariant();

        private DMTicket MakeTicket(SeedTicket t)
        {
            var train = Train(t.MacTau);
            var coach = train.Coaches.First(x => x.ToaSo == t.ToaSo);
            var di = train.Route.First(x => x.MaGa == t.MaGaDi);
            var den = train.Route.First(x => x.MaGa == t.MaGaDen);
            var ngayXP = Day(t.Day);
            return new DMTicket
            {
                TicketId = t.TicketId,
                Status = t.Status,
                BookingCode = t.BookingCode,
                CheckSum = CheckSumOf(t.TicketId),
                MacTau = train.MacTau,
                NgayXP = ngayXP,
                NgayGioDi = StopTime(train, ngayXP, di),
                NgayGioDen = StopTime(train, ngayXP, den),
                MaGaDi = t.MaGaDi,
                MaGaDen = t.MaGaDen,
                GaDiKm = di.Km,
                GaDenKm = den.Km,
                ToaSo = t.ToaSo,
                ToaXe = coach.ToaXe,
                ChoSo = t.ChoSo,
                LoaiCho = t.LoaiCho,
                MaPt = t.MaPt,
                TenKH = t.TenKH,
                CMND = t.CMND,
                LienHe = t.LienHe,
                GiaVe = t.TienThu,
                TienThu = t.TienThu
            };
        }
    }

    public class IssuedToken
    {
        public SeedUser User { get; set; }
        public DateTime Expires { get; set; }
    }

    // The shape of data.json.
    public class SeedData
    {
        public Dictionary<string, string> Settings { get; set; }
        /// <summary>
        /// The file store's accounts: the API key of each account (a company code, MaCT).
        /// </summary>
        public Dictionary<string, string> FileAccounts { get; set; }
        public List<SeedUser> Users { get; set; }
        public List<SeedDevice> Devices { get; set; }
        public List<SeedStation> Stations { get; set; }
        public List<SeedTrain> Trains { get; set; }
        public List<DMDoiTuong> DoiTuong { get; set; }
        public List<DMLoaiCho> LoaiCho { get; set; }
        public List<DMCongViec> CongViec { get; set; }
        public List<SeedTicket> Tickets { get; set; }
        public List<SeedLog> ValidationLogs { get; set; }
        public List<SeedMeal> Meals { get; set; }
        public List<SeedCheckRequest> CheckRequests { get; set; }
        public List<SeedCrew> Crews { get; set; }
        public List<SeedReceipt> Receipts { get; set; }
        public List<SeedTauHanhLy> TauHanhLy { get; set; }
        public List<SeedKienHang> KienHang { get; set; }
        public List<SeedDonHang> DonHang { get; set; }
        /// <summary>
        /// Newest version of each app on the app store, by package name.
        /// </summary>
        public Dictionary<string, string> StoreVersions { get; set; }

        public int TokenMinutes => int.Parse(Settings["TokenMinutes"], CultureInfo.InvariantCulture);
    }

    public class SeedUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        public string UserClientId { get; set; }
        public string MaCT { get; set; }
    }

    public class SeedDevice
    {
        public string DeviceKey { get; set; }
        public string DeviceName { get; set; }
    }

    public class SeedStation
    {
        public int GaID { get; set; }
        public string MaGa { get; set; }
        public string TenGa { get; set; }
        public string KeyWord { get; set; }
    }

    public class SeedTrain
    {
        public string MacTau { get; set; }
        /// <summary>
        /// When set, the train leaves its origin this many minutes after the server started, and
        /// its stops' Day and Time count from that departure.
        /// </summary>
        public int? DepartsInMinutes { get; set; }
        public List<SeedStop> Route { get; set; }
        public List<SeedCoach> Coaches { get; set; }
    }

    /// <summary>
    /// Time "HH:mm" on the Day-th day after the departure day.
    /// </summary>
    public class SeedStop
    {
        public string MaGa { get; set; }
        public int Km { get; set; }
        public int Day { get; set; }
        public string Time { get; set; }
    }

    public class SeedCoach
    {
        public string ToaSo { get; set; }
        public string ToaXe { get; set; }
        public int SoCho { get; set; }
    }

    public class SeedTicket
    {
        public long TicketId { get; set; }
        public string MacTau { get; set; }
        public int Day { get; set; }
        public string ToaSo { get; set; }
        public int ChoSo { get; set; }
        public string LoaiCho { get; set; }
        public string MaPt { get; set; }
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public string TenKH { get; set; }
        public string CMND { get; set; }
        public string LienHe { get; set; }
        public string BookingCode { get; set; }
        public int TienThu { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// A check already uploaded: at a station when MaGa is set, otherwise on board.
    /// </summary>
    public class SeedLog
    {
        public long TicketId { get; set; }
        public string UserName { get; set; }
        public string MaGa { get; set; }
        public int CheckType { get; set; }
        public int MinutesAfterDeparture { get; set; }
    }

    public class SeedMeal
    {
        public string MacTau { get; set; }
        public int LoaiBua { get; set; }
        public int NgaySo { get; set; }
        public string Tu { get; set; }
        public string Den { get; set; }
        public string LoaiTruGaDiKM { get; set; }
        public string LoaiTruGaDenKM { get; set; }
    }

    /// <summary>
    /// To be answered by HanGio ("HH:mm") on the Day of the ticket's run.
    /// </summary>
    public class SeedCheckRequest
    {
        public long TicketId { get; set; }
        public int TrangThai { get; set; }
        public int HanNgay { get; set; }
        public string HanGio { get; set; }
    }

    /// <summary>
    /// The crew of one run of a train; each member's task may be empty.
    /// </summary>
    public class SeedCrew
    {
        public string MacTau { get; set; }
        public int Day { get; set; }
        public List<SeedCrewMember> Members { get; set; }
    }

    public class SeedCrewMember
    {
        public string UserName { get; set; }
        public short? DMCongViecID { get; set; }
        public string NguoiPhanCong { get; set; }
    }

    public class SeedReceipt
    {
        public long ID { get; set; }
        public string RefID { get; set; }
        public string MacTau { get; set; }
        public int Day { get; set; }
        public string Time { get; set; }
        public string UserName { get; set; }
        public string NguoiMua { get; set; }
        public string GiayTo { get; set; }
        public string CongTy { get; set; }
        public string DiaChi { get; set; }
        public string MST { get; set; }
        public string LyDo { get; set; }
        /// <summary>
        /// Thousands of dong.
        /// </summary>
        public decimal TienThu { get; set; }
    }
}
