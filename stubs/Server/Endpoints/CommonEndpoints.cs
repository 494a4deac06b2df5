// Stand-in for the railway's ticket-check server: the calls of the app's common services
// (AppSoatVe.Common.Adapter.DatabaseApiAdapter), answered from the server's data.
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using Infra.Common.Config;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AppSoatVe.Server.Endpoints
{
    public static class CommonEndpoints
    {
        private const string Api = "/soatve/api/CheckTicket/";

        public static void Map(WebApplication app)
        {
            app.MapPost(Api + "GetListDMDoiTuong", (ServerState s) => s.Seed.DoiTuong);
            app.MapPost(Api + "GetListDMLoaiCho", (ServerState s) => s.Seed.LoaiCho);
            app.MapPost(Api + "GetListDMCongViec", (ServerState s) => s.Seed.CongViec);

            // A number is tried as a ticket id; booking codes match in any case.
            app.MapPost(Api + "TraTimVe", (SearchTicketsInput input, ServerState s) =>
            {
                var keyword = (input.Keyword ?? "").Trim();
                long id;
                bool isId = long.TryParse(keyword, out id);
                lock (s.Lock)
                    return s.Tickets.Where(x => keyword.Length > 0 && ((isId && x.TicketId == id)
                        || string.Equals(x.BookingCode, keyword, StringComparison.OrdinalIgnoreCase) || x.CMND == keyword)).ToList();
            });

            app.MapPost(Api + "GetTicketsByTrain", (GetTicketsByTrainInput input, ServerState s) =>
            {
                lock (s.Lock)
                    return new TicketData2 { Data = TicketsOf(s, input.MacTau, input.NgayXp) };
            });

            // Tickets whose journey starts at the station today.
            app.MapPost(Api + "GetTicketsByStation", (GetTicketsByStationInput input, ServerState s) =>
            {
                lock (s.Lock)
                    return new TicketData2 { Data = s.Tickets.Where(x => x.MaGaDi == input.MaGa && x.NgayGioDi.Date == s.Today).ToList() };
            });

            // Every log is kept; the verdict is Success unless a log names no ticket (WRONG) or a
            // returned one (TicketReturned), the first such log deciding.
            app.MapPost(Api + "LogLichSuSoatVe", (UploadValidationLogsInput input, ServerState s) =>
            {
                if (input.Data == null || input.Data.Count == 0)
                    return Results.BadRequest();
                var result = ResultCode.Success;
                lock (s.Lock)
                {
                    foreach (var log in input.Data)
                    {
                        var ticket = s.Tickets.FirstOrDefault(x => x.TicketId == log.TicketId);
                        var code = ticket == null ? ResultCode.WRONG : ticket.Status != null && ticket.Status.StartsWith("T") ? ResultCode.TicketReturned : ResultCode.Success;
                        if (result == ResultCode.Success)
                            result = code;
                        log.Id = s.ValidationLogs.Count + 1;
                        log.Uploaded = true;
                        if (log.Result == ResultCode.InValidated)
                            log.Result = code;
                        s.ValidationLogs.Add(log);
                    }
                }
                return Results.Json(new UploadValidationLog { Result = result });
            });

            // ListTicketId carries the train key: the logs of that run's tickets.
            app.MapPost(Api + "GetLichSuSoatVeAll", (GetValidationLogsAllInput input, ServerState s) =>
            {
                string macTau;
                DateTime ngayXP;
                if (!ServerState.ParseTrainKey(input.ListTicketId, out macTau, out ngayXP))
                    return Results.BadRequest();
                lock (s.Lock)
                {
                    var ids = new HashSet<long>(TicketsOf(s, macTau, ngayXP).Select(x => x.TicketId));
                    return Results.Json(s.ValidationLogs.Where(x => ids.Contains(x.TicketId)).ToList());
                }
            });

            app.MapPost(Api + "GetCauHinhSuatAnByMacTau", (GetCauHinhSuatAnInput input, ServerState s) =>
            {
                string macTau;
                DateTime ngayXP;
                if (!ServerState.ParseTrainKey(input.trainKey_NgayXP, out macTau, out ngayXP))
                    return Results.BadRequest();
                return Results.Json(s.Seed.Meals.Where(x => string.Equals(x.MacTau, macTau, StringComparison.OrdinalIgnoreCase)).Select(x => new CauHinhSuatAn
                {
                    LoaiBua = x.LoaiBua,
                    NgaySo = x.NgaySo,
                    NgayGioAnTu = ServerState.TimeAt(ngayXP, new SeedStop { Day = x.NgaySo, Time = x.Tu }),
                    NgayGioAnDen = ServerState.TimeAt(ngayXP, new SeedStop { Day = x.NgaySo, Time = x.Den }),
                    LoaiTruGaDiKM = x.LoaiTruGaDiKM,
                    LoaiTruGaDenKM = x.LoaiTruGaDenKM
                }).ToList());
            });

            // The trains run daily, so every train that calls at the station calls there that day.
            app.MapPost(Api + "LoadDMMacTauByGa", (LoadDMMacTauByGaInput input, ServerState s) =>
                s.Seed.Trains.Where(x => x.Route.Any(r => r.MaGa == input.MaGa)).Select(x => new DMTau { MacTau = x.MacTau }).ToList());

            app.MapPost(Api + "GetDSYeuCauSoatVe", (GetTicketCheckInput input, ServerState s) =>
            {
                lock (s.Lock)
                {
                    var tickets = TicketsOf(s, input.MacTau, input.NgayXuatPhat).Where(x => string.IsNullOrEmpty(input.Toa) || x.ToaSo == input.Toa).ToDictionary(x => x.TicketId);
                    return new GetTicketCheckOutput
                    {
                        YeuCaus = s.Seed.CheckRequests.Where(x => tickets.ContainsKey(x.TicketId)).Select(x => new TicketCheckItem
                        {
                            TicketId = x.TicketId,
                            ToaSo = tickets[x.TicketId].ToaSo,
                            ChoSo = tickets[x.TicketId].ChoSo,
                            TrangThai = x.TrangThai,
                            ThoiHanSoat = ServerState.TimeAt(tickets[x.TicketId].NgayXP, new SeedStop { Day = x.HanNgay, Time = x.HanGio })
                        }).ToList()
                    };
                }
            });

            // MaNV is the member's user name in lower case.
            app.MapPost(Api + "GetDSNhanVienPhanViecByMacTauNgayXP", (GetDSNhanVienPhanViecByMacTauNgayXPInput input, ServerState s) =>
            {
                lock (s.Lock)
                {
                    var crew = CrewOf(s, input);
                    if (crew == null)
                        return new GetListPhanCongViecByMacTauNgayXPOutput { Status = 1, data = new List<PhanCongLamViecTrenTau>() };
                    return new GetListPhanCongViecByMacTauNgayXPOutput { Status = 0, data = crew.Members.Select(x => Assignment(s, x)).ToList() };
                }
            });

            app.MapPost(Api + "GetPhanCongLamViec", (GetDSNhanVienPhanViecByMacTauNgayXPInput input, ServerState s, HttpContext ctx) =>
            {
                var user = AuthEndpoints.UserOf(s, ctx);
                lock (s.Lock)
                {
                    var member = CrewOf(s, input)?.Members.FirstOrDefault(x => x.UserName == user.UserName);
                    return member == null ? Results.Json<PhanCongLamViecTrenTau>(null) : Results.Json(Assignment(s, member));
                }
            });

            // The caller assigns tasks within the crew they belong to (the latest run up to
            // today); the answer counts the members updated.
            app.MapPost(Api + "PhanCongViecTuTruongTau", (PhanCongViecTuTruongTauInput input, ServerState s, HttpContext ctx) =>
            {
                var user = AuthEndpoints.UserOf(s, ctx);
                int count = 0;
                lock (s.Lock)
                {
                    var crew = s.Seed.Crews.Where(x => x.Day <= 0 && x.Members.Any(m => m.UserName == user.UserName)).OrderByDescending(x => x.Day).FirstOrDefault();
                    foreach (var item in input.ListPhanCongLamViecTrenTau ?? new List<PhanCongLamViecTrenTau>())
                    {
                        var member = crew?.Members.FirstOrDefault(x => string.Equals(x.UserName, item.MaNV, StringComparison.OrdinalIgnoreCase));
                        if (member != null && (item.DMCongViecID == null || s.Seed.CongViec.Any(x => x.ID == item.DMCongViecID)))
                        {
                            member.DMCongViecID = item.DMCongViecID;
                            member.NguoiPhanCong = user.UserName;
                            count++;
                        }
                    }
                }
                return count;
            });

            app.MapPost(Api + "GetVeBSByID", (GetVeBSByIDInput input, ServerState s) =>
            {
                var r = s.Seed.Receipts.FirstOrDefault(x => x.ID == input.ID);
                if (r == null)
                    return new GetVeBSByIDOutput();
                var ngay = ServerState.TimeAt(s.Day(r.Day), new SeedStop { Time = r.Time });
                var nhanVien = s.Seed.Users.FirstOrDefault(x => x.UserName == r.UserName);
                return new GetVeBSByIDOutput
                {
                    VeBoSung = new VeBoSungItem
                    {
                        RefID = r.RefID,
                        TieuDeText = "BIÊN LAI THU TIỀN VÉ BỔ SUNG",
                        CongTyText = s.Seed.Settings["CompanyName"],
                        BienLaiIDText = "Số: " + r.ID,
                        NgayThangText = "Tàu " + r.MacTau + ", ngày " + ngay.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture),
                        NguoiMua = r.NguoiMua,
                        GiayTo = r.GiayTo,
                        CongTy = r.CongTy,
                        DiaChi = r.DiaChi,
                        MST = r.MST,
                        LyDo = r.LyDo,
                        TienThu = r.TienThu,
                        TienThuText = (r.TienThu * 1000).ToString("#,##0", CultureInfo.InvariantCulture).Replace(',', '.') + " đ",
                        NhanVienText = nhanVien?.DisplayName ?? r.UserName
                    }
                };
            });

            // The luggage service answers only requests signed with the MD5 of its shared key.
            app.MapPost("/hanhly/service/api/HanhLy/HanhLy_ListAllGa", (KienHangTheoTauInput input, ServerState s) =>
            {
                if (input.ApiAuthKey != InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy))
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                return Results.Json(new ListGaXuongTheoTauOutput
                {
                    data = s.Seed.Stations.Select(x => new ListGaXuongByTauMobileItem { GaID = x.GaID, MaGa = x.MaGa, TenGa = x.TenGa, KeyWord = x.KeyWord }).ToList()
                });
            });
        }

        /// <summary>
        /// The tickets of the run of macTau that leaves its origin on ngayXP's day.
        /// </summary>
        private static List<DMTicket> TicketsOf(ServerState s, string macTau, DateTime ngayXP) =>
            s.Tickets.Where(x => string.Equals(x.MacTau, macTau, StringComparison.OrdinalIgnoreCase) && x.NgayXP.Date == ngayXP.Date).ToList();

        /// <summary>
        /// The crew of the run named by MacTau and NgayXP ("MM-dd-yyyy").
        /// </summary>
        private static SeedCrew CrewOf(ServerState s, GetDSNhanVienPhanViecByMacTauNgayXPInput input)
        {
            DateTime ngayXP;
            if (!DateTime.TryParseExact(input.NgayXP, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out ngayXP))
                return null;
            return s.Seed.Crews.FirstOrDefault(x => string.Equals(x.MacTau, input.MacTau, StringComparison.OrdinalIgnoreCase) && s.Day(x.Day) == ngayXP.Date);
        }

        private static PhanCongLamViecTrenTau Assignment(ServerState s, SeedCrewMember m)
        {
            var user = s.Seed.Users.First(x => x.UserName == m.UserName);
            return new PhanCongLamViecTrenTau
            {
                MaNV = user.UserName.ToLowerInvariant(),
                TenNV = user.DisplayName,
                DMCongViecID = m.DMCongViecID,
                CongViecText = s.Seed.CongViec.FirstOrDefault(x => x.ID == m.DMCongViecID)?.TenCongViec,
                NguoiPhanCong = m.NguoiPhanCong
            };
        }
    }
}
