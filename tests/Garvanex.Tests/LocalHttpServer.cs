/*
 * Serves HTTP on a loopback port so tests can see what a client sent. The constructor picks a free
 * port, starts the listener and runs Loop in the background. Loop records each request in
 * Requests, then writes the reply Respond builds for it. Dispose closes the listener, which ends
 * Loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Garvanex.Tests
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 that answers each request with what Respond gives for its
    /// path and query, and keeps the requests it saw.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public List<HttpListenerRequest> Requests { get; } = new List<HttpListenerRequest>();
        public Func<HttpListenerRequest, (int Status, string ContentType, byte[] Body)> Respond { get; set; }
        public string Url { get; }

        public LocalHttpServer(Func<HttpListenerRequest, (int, string, byte[])> respond)
        {
            Respond = respond;
            // Binding a TcpListener to port 0 makes the system pick a free port. The probe is then
            // stopped so HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Loop);
        }

        public static (int, string, byte[]) Json(string json) => (200, "application/json", Encoding.UTF8.GetBytes(json));

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // After Dispose closes the listener this wait throws, and returning here is how
                // Loop ends.
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                // Loop runs on a pool thread, so additions to Requests are made under a lock.
                lock (Requests) Requests.Add(context.Request);
                var (status, contentType, body) = Respond(context.Request);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
