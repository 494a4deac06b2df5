/*
 * Tests the common service and its data store inside an AppSession, which exposes the app's data
 * (`Data`), its service (`Common`) and a server (`Server`). Most tests arm a waiter for a finish
 * event with `app.Next` before starting the service call, then await the `BackGrndMsg` it yields.
 * They cover search from the cache and from the server, loading a train's data, queueing and
 * uploading validation logs, and reloading the station list without duplicates. They also check
 * that cached lists survive `SaveCache` into a fresh `CommonDataService`, and that a result update
 * lands on the right pending log.
 */
using AppSoatVe.Common.Adapter;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AppSoatVe.Tests
{
    public class CommonServiceTests
    {
        /// <summary>
        /// Builds the key the server's log lookup takes: "SE1" becomes "SE1@" followed by today's
        /// date as yyyy-MM-dd.
        /// </summary>
        private static string TrainKey(string macTau) => macTau + "@" + DateTime.Today.ToString("yyyy-MM-dd");

        [Fact]
        public async Task Search_FindsACachedTicketWithoutTheServer()
        {
            using var app = new AppSession();
            // The ticket exists only in the local cache, and the server is disposed next, so a
            // successful search can only come from the cache.
            app.Data.getListTicket().Add(new DMTicket { TicketId = 99000001, BookingCode = "LOCAL1", Status = "B" });
            app.Server.Dispose();

            // The waiter is armed before the search starts, so a finish event published during the
            // call is not missed.
            var found = app.Next<FinishTimKiemVeEvent, BackGrndMsg>();
            // The keyword is lower case while the cached code is "LOCAL1", so the match must
            // ignore case.
            await app.Common.TraTimTicketsAsync(new SearchTicketsInput { Keyword = "local1" });

            var msg = await found;
            Assert.Equal("SUCCESS", msg.Code);
            Assert.Equal(99000001, Assert.Single((IEnumerable<DMTicket>)msg.Data).TicketId);
        }

        [Fact]
        public async Task Search_AsksTheServerOnACacheMiss_AndDropsReturnedTickets()
        {
            using var app = new AppSession();
            // The subject and seat-type catalogues are loaded first, so the ticket the server
            // returns gets its TenDoiTuong and TenLoaiCho names filled in.
            await app.Common.GetListDoiTuongAsync();
            await app.Common.GetListLoaiChoAsync();

            var found = app.Next<FinishTimKiemVeEvent, BackGrndMsg>();
            await app.Common.TraTimTicketsAsync(new SearchTicketsInput { Keyword = "p95w77" });

            var ticket = Assert.Single((IEnumerable<DMTicket>)(await found).Data);
            Assert.Equal(71000107, ticket.TicketId);
            Assert.Equal("Cán bộ công nhân viên đường sắt", ticket.TenDoiTuong);
            Assert.Equal("Ngồi mềm điều hòa (toa 56 chỗ)", ticket.TenLoaiCho);
        }

        [Fact]
        public async Task NapDuLieu_ForATrain_ReplacesTheCachedTicketsAndLogs()
        {
            using var app = new AppSession();
            var config = app.Data.GetConfigData();
            // As a train checker on SE1 of today, the load should swap the stale SE9 ticket and
            // its uploaded log for the server's data.
            config.ChucDanh = ChucDanh.SoatVeTau;
            config.MacTau = "SE1";
            config.NgayXP = DateTime.Today;
            app.Data.getListTicket().Add(new DMTicket { TicketId = 1, MacTau = "SE9", Status = "B" });
            app.Data.getListLichSuSoatVe().Add(new ValidationLog { TicketId = 1, Uploaded = true });

            var finished = app.Next<FinishNapDuLieuEvent, BackGrndMsg>();
            await app.Common.NapDuLieusAsync();

            Assert.Equal("SUCCESS", (await finished).Code);
            var tickets = app.Data.getListTicket();
            // The server's set for SE1 holds 18 tickets, and none of the SE9 ones remain.
            Assert.Equal(18, tickets.Count);
            Assert.All(tickets, x => Assert.True(x.MacTau == "SE1" && x.NgayXP == DateTime.Today));
            // Only the server's three logs remain; the local log for ticket 1 is gone, even though
            // it was marked uploaded.
            Assert.Equal(new long[] { 71000101, 71000102, 71000106 }, app.Data.getListLichSuSoatVe().Select(x => x.TicketId).OrderBy(x => x));
            Assert.Equal(ValidatedMethod.DirectKey, app.Data.getListLichSuSoatVe().Single(x => x.TicketId == 71000102).Method);
            // The load also sets Yeucaumoi in the config, here to 2.
            Assert.Equal(2, config.Yeucaumoi);
        }

        [Fact]
        public async Task MarkValidated_QueuesALog_ThatTheUploadSendsOnceAndMovesToTheUploadedList()
        {
            using var app = new AppSession();
            app.Data.GetConfigData().ChucDanh = ChucDanh.SoatVeTau;

            // With ChucDanh SoatVeTau the log is recorded at the Train location and waits in the
            // pending list, not yet uploaded.
            await app.Common.MarkValidated(new DMTicket { TicketId = 71000103 }, null);
            var log = Assert.Single(app.Data.getListLichSuSoatVeChuaUpload());
            Assert.Equal(ValidationLocation.Train, log.Location);
            Assert.False(log.Uploaded);

            var sent = app.Next<FinishLogListLichSuSoatVeEvent, BackGrndMsg>();
            // A copy of the pending list is sent, so the upload can remove entries from the live
            // list while it sends them.
            await app.Common.LogLichSuSoatVeAsync(new UploadValidationLogsInput { Data = app.Data.getListLichSuSoatVeChuaUpload().ToList() }, true);

            Assert.Equal(ResultCode.Success, ((UploadValidationLog)(await sent).Data).Result);
            Assert.Empty(app.Data.getListLichSuSoatVeChuaUpload());
            Assert.True(Assert.Single(app.Data.getListLichSuSoatVe()).Uploaded);
            // Reads the server's logs for SE1 directly through the adapter, with the current
            // user's credentials, to prove the log arrived exactly once.
            var onServer = await DatabaseApiAdapter.GetLichSuSoatVeAllAsync(new GetValidationLogsAllInput { ListTicketId = TrainKey("SE1") }, Settings.Current.UserName, Settings.Current.AccessToken);
            Assert.Single(onServer.Data, x => x.TicketId == 71000103);
        }

        [Fact]
        public async Task StationList_LoadedAgain_HoldsEachStationOnce()
        {
            using var app = new AppSession();
            // TauID 0 with the MD5 of the luggage API key, which is the input the station list
            // load takes.
            var input = new KienHangTheoTauInput { TauID = 0, ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy) };
            await app.Common.LoadHanhLy_ListGaAllAsync(input);
            int count = app.Data.getListGaHangHoa().Count;
            // The second load of the same list must not append stations a second time.
            await app.Common.LoadHanhLy_ListGaAllAsync(input);
            Assert.True(count > 0);
            Assert.Equal(count, app.Data.getListGaHangHoa().Count);
        }

        [Fact]
        public async Task ChangesMadeBeforeAListIsRead_AreSaved()
        {
            using var app = new AppSession();
            // A fresh data service whose lists are changed before any of them is read back; a
            // later instance must still see the changes.
            var data = new CommonDataService();
            data.UpdateTicketCheckItem(new TicketCheckItem { TicketId = 71000103 });
            await data.UpdateValidationLog(71000103, (int)ResultCode.OK);
            data.getListLichSuSoatVeChuaUpload().Add(new ValidationLog { TicketId = 71000111 });
            await data.SaveCache();

            // A new instance reads from what SaveCache stored, not from the first instance's
            // memory.
            var stored = new CommonDataService();
            Assert.Equal(71000103, Assert.Single(stored.getListTicketCheck()).TicketId);
            Assert.Equal(71000111, Assert.Single(stored.getListLichSuSoatVeChuaUpload()).TicketId);
        }

        [Fact]
        public async Task UpdateValidationLog_SetsTheResultOfTheNewestPendingLog()
        {
            using var app = new AppSession();
            var logs = app.Data.getListLichSuSoatVeChuaUpload();
            // Two pending logs for the same ticket, plus one for another ticket.
            logs.Add(new ValidationLog { TicketId = 71000103, Result = ResultCode.InValidated });
            logs.Add(new ValidationLog { TicketId = 71000103, Result = ResultCode.InValidated });
            logs.Add(new ValidationLog { TicketId = 71000104, Result = ResultCode.InValidated });

            await app.Data.UpdateValidationLog(71000103, (int)ResultCode.TicketReturned);

            // Only the later of the two logs for 71000103 changes, and the other ticket's log is
            // untouched.
            Assert.Equal(new[] { ResultCode.InValidated, ResultCode.TicketReturned, ResultCode.InValidated }, logs.Select(x => x.Result));
        }
    }
}
