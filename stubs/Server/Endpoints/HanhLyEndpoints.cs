// Stand-in for the railway's luggage (hành lý) and parcel (hàng lẻ) servers: the calls of the luggage
// and parcel screens (AppSoatVe.SoatVe.Adapter.DatabaseApiAdapter), answered from the luggage items
// and parcel orders in the data and changed by the scans and refusals the app sends.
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
    public static class HanhLyEndpoints
    {
        private const string HanhLy = "/hanhly/service/api/HanhLy/";
        private const string Partner = "/hangle/service/api/Partner/";
        private const int LenTau = (int)LoaiLayDs.LenTau;
        private const int TuChoi = (int)HangHoaTauDaXN.TuChoi;

        public static void Map(WebApplication app)
        {
            // The runs carrying luggage, of MacTau when given and calling at station GaID when not
            // 0, oldest first.
            app.MapPost(HanhLy + "ListDanhSachTau", (KienHangInput input, ServerState s) =>
            {
                if (!KeyValid(input.ApiAuthKey))
                    return Forbidden();
                var ga = s.Seed.Stations.FirstOrDefault(x => x.GaID == input.GaID);
                return Results.Json(s.Seed.TauHanhLy
                    .Where(x => (string.IsNullOrEmpty(input.MacTau) || SameTrain(x.MacTau, input.MacTau)) && (input.GaID == 0 || s.Train(x.MacTau).Route.Any(r => r.MaGa == ga?.MaGa)))
                    .OrderBy(x => x.Day)
                    .Select(x => new ThongTinTauItem { TauID = x.TauID, MacTau = x.MacTau, MoTaText = x.MacTau + " - " + s.Day(x.Day).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) })
                    .ToList());
            });

            // The items of run TauID in list Kieu, of car SoHieuXe and for drop-off station
            // GaXuongID when given, one section per station in route order: the boarding station
            // while they wait to board, else the drop-off station.
            app.MapPost(HanhLy + "HanhLy_KienHangTheoTauMobile", (KienHangTheoTauInput input, ServerState s) =>
            {
                if (!KeyValid(input.ApiAuthKey))
                    return Forbidden();
                var run = s.Seed.TauHanhLy.FirstOrDefault(x => x.TauID == input.TauID);
                lock (s.Lock)
                {
                    var items = s.Seed.KienHang.Where(x => x.TauID == input.TauID && x.Kieu == input.Kieu
                        && (string.IsNullOrEmpty(input.SoHieuXe) || x.SoHieuXe == input.SoHieuXe)
                        && (input.GaXuongID == null || Station(s, x.GaXuong).GaID == input.GaXuongID)).ToList();
                    return Results.Json(new KienHangTheoTauOutput
                    {
                        PrintItems = items.GroupBy(x => input.Kieu == LenTau ? x.GaLen : x.GaXuong).OrderBy(g => StopIndex(s, run.MacTau, g.Key)).Select(g => new KienHangTheoTauGroup
                        {
                            TenGa = Station(s, g.Key).TenGa,
                            TrongLuongTT = g.Sum(x => x.TrongLuong),
                            ThanhTien = g.Sum(x => x.ThanhTien),
                            data = g.Select(x => new KienHangTheoTauItem
                            {
                                KienHangID = x.KienHangID,
                                RefID = x.RefID,
                                TauID = x.TauID,
                                GaLenTauID = Station(s, x.GaLen).GaID,
                                TenHang = x.TenHang,
                                SoHieuXe = x.SoHieuXe,
                                TenGaLenTau = Station(s, x.GaLen).TenGa,
                                TenGaXuongKH = Station(s, x.GaXuong).TenGa,
                                TenGaVaoSo = Station(s, x.GaLen).TenGa,
                                TauDaXN = x.TauDaXN,
                                TrongLuongTT = x.TrongLuong,
                                ThanhTien = x.ThanhTien
                            }).ToList()
                        }).ToList(),
                        TrongLuongText = Kg(items.Sum(x => x.TrongLuong)),
                        ThanhTienText = Money(items.Sum(x => x.ThanhTien))
                    });
                }
            });

            app.MapPost(HanhLy + "HanhLy_ListXeByTau", (KienHangTheoTauInput input, ServerState s) => !KeyValid(input.ApiAuthKey) ? Forbidden()
                : Results.Json(new ListXeTheoTauOutput { data = s.Seed.TauHanhLy.FirstOrDefault(x => x.TauID == input.TauID)?.Xe ?? new List<ListXeByTauMobileItem>() }));

            // The stations where the run's train sets down: its route after the first stop.
            app.MapPost(HanhLy + "HanhLy_ListGaByTau", (KienHangTheoTauInput input, ServerState s) =>
            {
                if (!KeyValid(input.ApiAuthKey))
                    return Forbidden();
                var run = s.Seed.TauHanhLy.FirstOrDefault(x => x.TauID == input.TauID);
                var route = run == null ? new List<SeedStop>() : s.Train(run.MacTau).Route.Skip(1);
                return Results.Json(new ListGaXuongTheoTauOutput { data = route.Select(r => GaItem(Station(s, r.MaGa))).ToList() });
            });

            // One scan of an item's label: LoaiTN 0 into the warehouse of station GaID (its boarding
            // station while it waits, its drop-off station once unloaded), 1 out of the warehouse
            // holding it, 2 onto run TauID (waiting and not refused), 3 off it (on board). A scan
            // that does not fit the item is answered with nothing.
            app.MapPost(HanhLy + "HanhLy_CheckHangMobile", (KienHangMobileInput input, ServerState s) =>
            {
                if (!KeyValid(input.ApiAuthKey))
                    return Forbidden();
                lock (s.Lock)
                {
                    var item = s.Seed.KienHang.FirstOrDefault(x => x.KienHangID == input.KienHangID);
                    var ga = s.Seed.Stations.FirstOrDefault(x => x.GaID == input.GaID);
                    bool onRun = item != null && item.TauID == input.TauID;
                    switch (item == null ? -1 : input.LoaiTN)
                    {
                        case 0 when ga != null && ga.MaGa == (item.Kieu == LenTau ? item.GaLen : item.Kieu == (int)LoaiLayDs.DenKeHang ? item.GaXuong : null):
                            item.Kho = ga.MaGa;
                            break;
                        case 1 when item.Kho != null:
                            item.Kho = null;
                            break;
                        case 2 when onRun && item.Kieu == LenTau && item.TauDaXN != TuChoi:
                            item.Kieu = (int)LoaiLayDs.TrenTau;
                            item.TauDaXN = (int)HangHoaTauDaXN.DaXN;
                            item.Kho = null;
                            break;
                        case 3 when onRun && item.Kieu == (int)LoaiLayDs.TrenTau:
                            item.Kieu = (int)LoaiLayDs.DenKeHang;
                            break;
                        default:
                            return Results.Json<SoHangDiResult>(null);
                    }
                    return Results.Json(new SoHangDiResult());
                }
            });

            // The train refuses an item of the run waiting to board it, with a note.
            app.MapPost(HanhLy + "HanhLy_RefuseKienHangMobile", (KienHangMobileInput input, ServerState s) =>
            {
                if (!KeyValid(input.ApiAuthKey))
                    return Forbidden();
                lock (s.Lock)
                {
                    var item = s.Seed.KienHang.FirstOrDefault(x => x.KienHangID == input.KienHangID && x.TauID == input.TauID);
                    if (item == null || item.Kieu != LenTau || item.TauDaXN == TuChoi)
                        return Results.Json<SoHangDiResult>(null);
                    item.TauDaXN = TuChoi;
                    item.GhiChu = input.GhiChu;
                    return Results.Json(new SoHangDiResult());
                }
            });

            // The orders of the run of MacTau (of every train when null) leaving on NgayXP's day,
            // in list Kieu, one section per station in route order (the boarding station while
            // they wait to board, else the drop-off station), only station GaID's when given.
            app.MapPost(Partner + "HanhLy_DonHangTheoTau", (DonHangTheoTauInput input, ServerState s) =>
            {
                if (!KeyValid(input.ApiAuthKey))
                    return Forbidden();
                lock (s.Lock)
                {
                    var orders = s.Seed.DonHang.Where(x => (string.IsNullOrEmpty(input.MacTau) || SameTrain(x.MacTau, input.MacTau)) && s.Day(x.Day) == input.NgayXP.Date && x.Kieu == input.Kieu)
                        .Where(x => input.GaID == null || Station(s, x.Kieu == LenTau ? x.GaLen : x.GaXuong).GaID == input.GaID).ToList();
                    return Results.Json(new DonHangTheoTauOutput
                    {
                        PrintItems = orders.GroupBy(x => x.Kieu == LenTau ? x.GaLen : x.GaXuong).OrderBy(g => StopIndex(s, g.First().MacTau, g.Key)).Select(g => new DonHangTheoTauGroup
                        {
                            TenGa = Station(s, g.Key).TenGa,
                            TrongLuongTT = g.Sum(x => x.TrongLuong),
                            TongTienThu = g.Sum(x => x.TongTienThu),
                            data = g.Select(x => new DonHangTheoTauItem
                            {
                                donHangID = x.DonHangID,
                                NgayXP = s.Day(x.Day),
                                MacTau = x.MacTau,
                                TauDaXN = x.TauDaXN,
                                SoLuongKien = x.SoLuongKien,
                                TrongLuongTT = x.TrongLuong,
                                TongTienThu = x.TongTienThu,
                                ThongTinText = x.DonHangID + " - " + x.NguoiGui + "\n" + Station(s, x.GaLen).TenGa + " - " + Station(s, x.GaXuong).TenGa
                            }).ToList()
                        }).ToList(),
                        TrongLuongText = Kg(orders.Sum(x => x.TrongLuong)),
                        TongTienThuText = Money(orders.Sum(x => x.TongTienThu))
                    });
                }
            });

            // The train refuses an order of its run waiting to board it, with a note.
            app.MapPost(Partner + "HanhLy_RefuseDonHang", (RefuseDonHangTheoTauInput input, ServerState s) =>
            {
                if (!KeyValid(input.ApiAuthKey))
                    return Forbidden();
                lock (s.Lock)
                {
                    var order = s.Seed.DonHang.FirstOrDefault(x => x.DonHangID == input.DonHangID && SameTrain(x.MacTau, input.MacTau) && s.Day(x.Day) == input.NgayXP.Date);
                    if (order == null || order.Kieu != LenTau || order.TauDaXN == TuChoi)
                        return Results.Json<DonHangTheoTauResult>(null);
                    order.TauDaXN = TuChoi;
                    order.GhiChu = input.GhiChu;
                    return Results.Json(new DonHangTheoTauResult());
                }
            });

            // Every station handles parcels. The call has no body, hence no key: the user's token
            // guards it.
            app.MapPost(Partner + "GetAllGaMobile", (ServerState s) => s.Seed.Stations.Select(GaItem).ToList());
        }

        /// <summary>
        /// The luggage and parcel services answer only requests signed with the MD5 of their shared
        /// key, as HanhLy_ListAllGa does.
        /// </summary>
        private static bool KeyValid(string apiAuthKey) => apiAuthKey == InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy);

        private static IResult Forbidden() => Results.StatusCode(StatusCodes.Status403Forbidden);

        private static bool SameTrain(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static SeedStation Station(ServerState s, string maGa) => s.Seed.Stations.First(x => x.MaGa == maGa);

        private static int StopIndex(ServerState s, string macTau, string maGa) => s.Train(macTau).Route.FindIndex(r => r.MaGa == maGa);

        private static ListGaXuongByTauMobileItem GaItem(SeedStation x) => new ListGaXuongByTauMobileItem { GaID = x.GaID, MaGa = x.MaGa, TenGa = x.TenGa, KeyWord = x.KeyWord };

        private static string Kg(decimal kg) => kg.ToString("#,##0.#", CultureInfo.InvariantCulture) + " kg";

        private static string Money(decimal dong) => dong.ToString("#,##0", CultureInfo.InvariantCulture).Replace(',', '.') + " đ";
    }
}

namespace AppSoatVe.Server
{
    /// <summary>
    /// A run carrying luggage and parcels, and its luggage cars.
    /// </summary>
    public class SeedTauHanhLy
    {
        public long TauID { get; set; }
        public string MacTau { get; set; }
        public int Day { get; set; }
        public List<ListXeByTauMobileItem> Xe { get; set; }
    }

    /// <summary>
    /// A luggage item: Kieu is the list it is in (LoaiLayDs), Kho the station whose warehouse holds
    /// it, TauDaXN the train's answer (HangHoaTauDaXN), GhiChu the note of a refusal.
    /// </summary>
    public class SeedKienHang
    {
        public int KienHangID { get; set; }
        public string RefID { get; set; }
        public long TauID { get; set; }
        public string SoHieuXe { get; set; }
        public string TenHang { get; set; }
        public string GaLen { get; set; }
        public string GaXuong { get; set; }
        public decimal TrongLuong { get; set; }
        public decimal ThanhTien { get; set; }
        public int Kieu { get; set; }
        public string Kho { get; set; }
        public int TauDaXN { get; set; }
        public string GhiChu { get; set; }
    }

    /// <summary>
    /// A parcel order on the run of MacTau leaving on Day; Kieu, TauDaXN and GhiChu as for an item.
    /// </summary>
    public class SeedDonHang
    {
        public long DonHangID { get; set; }
        public string MacTau { get; set; }
        public int Day { get; set; }
        public string NguoiGui { get; set; }
        public string GaLen { get; set; }
        public string GaXuong { get; set; }
        public int SoLuongKien { get; set; }
        public decimal TrongLuong { get; set; }
        public decimal TongTienThu { get; set; }
        public int Kieu { get; set; }
        public int TauDaXN { get; set; }
        public string GhiChu { get; set; }
    }
}
