using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SelviNix.Tests
{
    /// <summary>
    /// A server on 127.0.0.1 for a test (a back office, Vipps, SmartWaves): answers each request with the status and text the
    /// test makes from the request and its body, and keeps the requests and bodies it was sent. It stops when disposed.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
        public readonly List<HttpListenerRequest> Received = new List<HttpListenerRequest>();
        public readonly List<string> Bodies = new List<string>();

        public TestServer(Func<HttpListenerRequest, string, (int, string)> answer)
        {
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(() =>
            {
                // Requests are served one at a time on a single pool thread, so a slow answer
                // delays the next request.
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // Dispose closes the listener, which makes GetContext throw; returning here is
                    // how the loop ends.
                    try { context = _listener.GetContext(); } catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // The lock is needed because this loop runs on another thread than the test
                    // that reads these lists.
                    lock (Received) { Received.Add(context.Request); Bodies.Add(body); }
                    var (status, text) = answer(context.Request, body);
                    context.Response.StatusCode = status;
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // The client gets no complete response until Close is called.
                    context.Response.Close();
                }
            });
        }

        /// <summary>A server answering each request with the object the test makes from it, as JSON.</summary>
        public static TestServer Json(Func<HttpListenerRequest, string, object> answer)
        {
            // The status is always 200.
            return new TestServer((request, body) => (200, JsonConvert.SerializeObject(answer(request, body))));
        }

        public List<string> Paths => Received.Select(r => r.Url.AbsolutePath).ToList();

        public static int FreePort()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
