/*
 * Serves HTTP on a free loopback port and answers requests one at a time on a background task.
 * Each request is queued in Requests, passed to the handler, and the handler's status and body are
 * sent back as UTF-8 JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// HTTP listener on a free loopback port; each request is answered by the handler, which gets
    /// the request and returns a status code and a JSON body.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public string Root { get; }
        public ConcurrentQueue<HttpListenerRequest> Requests { get; } = new ConcurrentQueue<HttpListenerRequest>();

        public LoopbackServer(Func<HttpListenerRequest, (int status, string body)> handler)
        {
            // Binding port 0 makes the OS pick a free port; the probe is stopped so HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Root = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Root);
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Dispose closes the listener, which makes the pending GetContextAsync throw
                    // and ends the loop.
                    try { ctx = await _listener.GetContextAsync(); } catch { return; }
                    // The request is queued before the handler runs.
                    Requests.Enqueue(ctx.Request);
                    var (status, body) = handler(ctx.Request);
                    // A null body is sent as an empty response.
                    var bytes = Encoding.UTF8.GetBytes(body ?? "");
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose() => _listener.Close();
    }
}
