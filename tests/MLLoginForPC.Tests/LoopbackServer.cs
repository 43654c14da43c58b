/*
 * Starts an HTTP listener on a free loopback port and serves requests one callback at a time. Each
 * callback re-arms the accept, stores the request body, and replies with the bytes registered in
 * Files for the request path. Dispose closes the listener, which ends the callback chain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MLLoginForPC.Tests
{
    // An HTTP server on 127.0.0.1 for the tests: answers the bytes set for a path, 404 for any other, and keeps the last request body.
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public string Url { get; }
        public string LastBody;

        public LoopbackServer()
        {
            // Binding to port 0 lets the system choose a free port, which is then reused for the
            // HttpListener prefix.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(answer, null);
        }

        private void answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                // The listener is re-armed before this request is handled, so the next request can
                // be accepted meanwhile.
                listener.BeginGetContext(answer, null);
            }
            catch (Exception)
            {
                // Once Dispose closes the listener, EndGetContext throws, and returning here stops
                // further accepts.
                return;
            }
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                LastBody = reader.ReadToEnd();
            }
            byte[] body;
            // The lookup happens on a callback thread, so it takes the Files lock.
            lock (Files)
            {
                Files.TryGetValue(context.Request.Url.AbsolutePath, out body);
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            // For an unmatched path the body becomes the 9-byte "not found" text, sent with status
            // 404.
            body = body ?? Encoding.UTF8.GetBytes("not found");
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
