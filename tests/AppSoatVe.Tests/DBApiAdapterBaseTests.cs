/*
 * Exercises the static request helpers of DBApiAdapterBase against a LoopbackServer, which answers
 * each request from a lambda returning a status and body and records what it received. Because the
 * adapter keeps its event aggregator and token-renewal task in static fields, the constructor
 * resets both for every test. The collection attribute groups the tests into one xUnit collection,
 * so they do not run in parallel with each other. The tests cover plain responses, renewing the
 * token after a 401, mapping login refusals, a refused connection, and retries on a server error.
 */
using Infra.Common.Adapter;
using Infra.Common.Events;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AppSoatVe.Tests
{
    [Collection("DBApiAdapterBase")]
    public class DBApiAdapterBaseTests
    {
        /// <summary>
        /// The shape that a response's Data deserialises into, for example {"X":5}.
        /// </summary>
        public class Item { public int X { get; set; } }

        public DBApiAdapterBaseTests()
        {
            // xUnit builds a new instance for each test, so each test starts with a fresh
            // aggregator and no pending renewal.
            DBApiAdapterBase.eventAggregator = new EventAggregator();
            DBApiAdapterBase.RenewTokenTask = null;
        }

        [Fact]
        public async Task MakeRequest_TakesTheServersStatusAndData()
        {
            // Paths ending in "ok" get status 0 with data; any other path gets StatusCode 4001 and
            // a message.
            using var server = new LoopbackServer(r => r.Url.AbsolutePath.EndsWith("ok")
                ? (200, "{\"StatusCode\":0,\"Data\":{\"X\":5}}")
                : (200, "{\"StatusCode\":4001,\"Message\":\"refused\"}"));

            var ok = await DBApiAdapterBase.MakeRequest<Item>(RestfulApiMethod.POST, server.Root, "api/ok", new { A = 1 }, "tok", "1");
            var refused = await DBApiAdapterBase.MakeRequest<Item>(RestfulApiMethod.POST, server.Root, "api/no", new { A = 1 }, "tok", "2");

            Assert.Equal(0, ok.StatusCode);
            Assert.Equal(5, ok.Data.X);
            // The token argument is sent as a Bearer authorization header.
            Assert.Equal("Bearer tok", server.Requests.First().Headers["Authorization"]);
            Assert.Equal(4001, refused.StatusCode);
            Assert.Equal("refused", refused.Message);
        }

        [Fact]
        public async Task MakeRequest1_On401_AsksForANewTokenAndRetriesWithIt()
        {
            string renewedBy = null;
            // The third argument keeps the lambda subscription alive; renewedBy records that a
            // renewal was asked for.
            DBApiAdapterBase.eventAggregator.GetEvent<RenewTokenEvent>().Subscribe(m => renewedBy = m, ThreadOption.PublisherThread, true);
            // Only the renewed token, sent exactly as "new-token", is accepted, and the body is a
            // bare Item with no status envelope.
            using var server = new LoopbackServer(r => r.Headers["Authorization"] == "new-token" ? (200, "{\"X\":7}") : (401, ""));

            var call = DBApiAdapterBase.MakeRequest1<Item>(RestfulApiMethod.Post, server.Root, "api/x", new { }, "old-token", "nv1", "1");
            while (DBApiAdapterBase.RenewTokenTask == null) await Task.Delay(50);
            Assert.False(call.IsCompleted);
            DBApiAdapterBase.RenewTokenTask.SetResult("new-token");
            var ret = await call;

            Assert.NotNull(renewedBy);
            Assert.Equal(0, ret.StatusCode);
            Assert.Equal(7, ret.Data.X);
            // The user id argument is carried in a "userId" header on the retried request.
            Assert.Equal("nv1", server.Requests.Last().Headers["userId"]);
        }

        [Theory]
        [InlineData("Thông tin thiết bị không chính xác", 5066)]
        [InlineData("Thông tin đăng nhập không chính xác", 5068)]
        [InlineData("Lỗi khác", 1100)]
        public async Task MakeRequest2_MapsTheLoginRefusal(string description, int code)
        {
            // Every attempt gets a 400 invalid_grant whose error_description decides the code: the
            // device text maps to 5066, the login text to 5068, and anything else to 1100.
            using var server = new LoopbackServer(r => (400, "{\"error\":\"invalid_grant\",\"error_description\":\"" + description + "\"}"));

            var ret = await DBApiAdapterBase.MakeRequest2<Item>(RestfulApiMethod.POST, server.Root, "api/Account/Login", new { }, null, "nv1", "1");

            Assert.Equal(code, ret.StatusCode);
            // The refusal is retried until four requests in all have been made.
            Assert.Equal(4, server.Requests.Count);
        }

        [Fact]
        public async Task LoginOnARefusedConnection_GivesUpWith1100()
        {
            string root;
            // The server is disposed at once, so root points to an address where the connection is
            // refused.
            using (var closed = new LoopbackServer(r => (200, ""))) root = closed.Root;

            var ret1 = await DBApiAdapterBase.MakeRequest1<Item>(RestfulApiMethod.POST, root, "api/Account/Login", new { }, null, "nv1", "1");
            var ret2 = await DBApiAdapterBase.MakeRequest2<Item>(RestfulApiMethod.POST, root, "api/Account/Login", new { }, null, "nv1", "1");

            Assert.Equal((1100, 1100), (ret1.StatusCode, ret2.StatusCode));
        }

        [Fact]
        public async Task MakeRequest1_ServerErrorIsRetriedThenGivesUp()
        {
            // Every attempt fails with a 500; after four requests the helper returns 1100.
            using var server = new LoopbackServer(r => (500, ""));

            var ret = await DBApiAdapterBase.MakeRequest1<Item>(RestfulApiMethod.Post, server.Root, "api/x", new { }, "tok", "nv1", "1");

            Assert.Equal(1100, ret.StatusCode);
            Assert.Equal(4, server.Requests.Count);
        }
    }
}
