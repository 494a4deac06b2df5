// Stand-in for the railway's ticket-check server and its public web pages: the calls of the
// ticket-check screens (AppSoatVe.SoatVe.Adapter.DatabaseApiAdapter: check a ticket, a train's route
// and coaches) and the two pages the app opens (timetable, seats left), answered from the data.
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace AppSoatVe.Server.Endpoints
{
    public static class SoatVeEndpoints
    {
        private const string Api = "/soatve/api/CheckTicket/";

        public static void Map(WebApplication app)
        {
            // The QR code is "TicketId|CheckSum". A code that names no ticket, or with a wrong
            // check value, is WRONG with no ticket. Otherwise the ticket passes unless it was
            // returned or belongs to another run (MacTau, NgayXP) or coach (ToaSo, when given);
            // the outcome is OTHER for a ticket checked before, else TicketReturned for a returned
            // one, Success for a pass and OK (a check done) for a failed one.
            app.MapPost(Api + "SoatVe", (ValidateTicketInput input, ServerState s) =>
            {
                var parts = (input.QRCode ?? "").Trim().Split('|');
                long id;
                lock (s.Lock)
                {
                    var ticket = parts.Length == 2 && long.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out id)
                        ? s.Tickets.FirstOrDefault(x => x.TicketId == id && string.Equals(x.CheckSum, parts[1], StringComparison.OrdinalIgnoreCase)) : null;
                    if (ticket == null)
                        return new ValidateTicketOutput { ResultCode = ResultCode.WRONG, Passed = false };
                    bool returned = ticket.Status != null && ticket.Status.StartsWith("T", StringComparison.Ordinal);
                    bool otherRun = !string.IsNullOrEmpty(input.MacTau)
                        && (!string.Equals(ticket.MacTau, input.MacTau, StringComparison.OrdinalIgnoreCase) || ticket.NgayXP.Date != input.NgayXP.Date);
                    bool otherCoach = !string.IsNullOrEmpty(input.ToaSo) && ticket.ToaSo != input.ToaSo;
                    bool passed = !returned && !otherRun && !otherCoach;
                    var code = s.ValidationLogs.Any(x => x.TicketId == ticket.TicketId) ? ResultCode.OTHER
                        : returned ? ResultCode.TicketReturned : passed ? ResultCode.Success : ResultCode.OK;
                    return new ValidateTicketOutput { Ticket = ticket, ResultCode = code, Passed = passed };
                }
            });

            // The trains run daily, so the route is the same on every day.
            app.MapPost(Api + "LoadHanhTrinh", (GetHanhTrinhInput input, ServerState s) =>
                (s.Train(input.MacTau)?.Route ?? new List<SeedStop>()).Select(x =>
                {
                    var ga = Station(s, x.MaGa);
                    return new HanhTrinh { Id = ga.GaID, MaGa = ga.MaGa, TenGa = ga.TenGa, Keyword = ga.KeyWord, Km = x.Km };
                }).ToList());

            app.MapPost(Api + "LoadToaXeByTrain", (LoadToaXeByTrainInput input, ServerState s) => new LoadToaXeByTrain
            {
                Data = (s.Train(input.MacTau)?.Coaches ?? new List<SeedCoach>()).Select(x => new DMToaXe
                {
                    ToaSo = x.ToaSo,
                    ToaSoText = "Toa " + x.ToaSo,
                    ToaXe = x.ToaXe,
                    SoCho = x.SoCho
                }).ToList()
            });

            // The runs that leave gaDi on the day and then call at gaDen.
            app.MapGet("/web/giotau/{gaDi}/{gaDen}/{ngay}", (string gaDi, string gaDen, string ngay, ServerState s) =>
            {
                DateTime day;
                if (!DateTime.TryParseExact(ngay, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day) || Station(s, gaDi) == null || Station(s, gaDen) == null)
                    return Results.NotFound();
                var rows = new List<string[]>();
                foreach (var train in s.Seed.Trains)
                {
                    var di = train.Route.FirstOrDefault(x => x.MaGa == gaDi);
                    var den = train.Route.FirstOrDefault(x => x.MaGa == gaDen);
                    if (di == null || den == null || den.Km <= di.Km)
                        continue;
                    for (int d = -3; d <= 0; d++)
                    {
                        var ngayXP = day.AddDays(d);
                        var departs = s.StopTime(train, ngayXP, di);
                        if (departs.Date == day)
                            rows.Add(new[] { train.MacTau, departs.ToString("dd/MM HH:mm", CultureInfo.InvariantCulture),
                                s.StopTime(train, ngayXP, den).ToString("dd/MM HH:mm", CultureInfo.InvariantCulture), (den.Km - di.Km).ToString(CultureInfo.InvariantCulture) });
                    }
                }
                return Html("Giờ tàu " + Station(s, gaDi).TenGa + " - " + Station(s, gaDen).TenGa + " ngày " + day.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
                    new[] { "Mác tàu", "Giờ đi", "Giờ đến", "Km" }, rows.OrderBy(x => x[1]));
            });

            // Seats of each coach free as the run leaves the station: a ticket holds its seat from
            // its boarding station up to its destination.
            app.MapGet("/web/vecon", (string ga, string mactau, string ngayxp, ServerState s) =>
            {
                DateTime ngayXP;
                var train = s.Train(mactau);
                var stop = train?.Route.FirstOrDefault(x => x.MaGa == ga);
                if (stop == null || !DateTime.TryParseExact(ngayxp, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out ngayXP))
                    return Results.NotFound();
                lock (s.Lock)
                {
                    var onBoard = s.Tickets.Where(x => x.MacTau == train.MacTau && x.NgayXP.Date == ngayXP && x.GaDiKm <= stop.Km && x.GaDenKm > stop.Km
                        && (x.Status == null || !x.Status.StartsWith("T", StringComparison.Ordinal))).ToList();
                    var rows = train.Coaches.Select(c =>
                    {
                        int taken = onBoard.Where(x => x.ToaSo == c.ToaSo).Select(x => x.ChoSo).Distinct().Count();
                        return new[] { c.ToaSo, c.ToaXe, c.SoCho.ToString(CultureInfo.InvariantCulture), taken.ToString(CultureInfo.InvariantCulture), (c.SoCho - taken).ToString(CultureInfo.InvariantCulture) };
                    });
                    return Html("Vé còn tàu " + train.MacTau + " ngày " + ngayXP.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " tại ga " + Station(s, ga).TenGa,
                        new[] { "Toa", "Loại toa", "Số chỗ", "Đã bán", "Còn trống" }, rows);
                }
            });
        }

        private static SeedStation Station(ServerState s, string maGa) => s.Seed.Stations.FirstOrDefault(x => x.MaGa == maGa);

        /// <summary>
        /// A plain page: the title and a table, or a line saying there is nothing to show.
        /// </summary>
        private static IResult Html(string title, string[] header, IEnumerable<string[]> rows)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(title)).Append("</title></head><body><h3>")
                .Append(WebUtility.HtmlEncode(title)).Append("</h3>");
            var list = rows.ToList();
            if (list.Count == 0)
                return Results.Content(html.Append("<p>Không có chuyến tàu nào.</p></body></html>").ToString(), "text/html; charset=utf-8");
            html.Append("<table border=\"1\"><tr>").Append(string.Concat(header.Select(x => "<th>" + WebUtility.HtmlEncode(x) + "</th>"))).Append("</tr>");
            foreach (var row in list)
                html.Append("<tr>").Append(string.Concat(row.Select(x => "<td>" + WebUtility.HtmlEncode(x) + "</td>"))).Append("</tr>");
            return Results.Content(html.Append("</table></body></html>").ToString(), "text/html; charset=utf-8");
        }
    }
}
