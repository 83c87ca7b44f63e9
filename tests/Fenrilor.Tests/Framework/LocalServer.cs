/*
 * Provides a throwaway HTTP server for the REST tests. The constructor finds a free loopback port,
 * starts an HttpListener on it, serves requests on a background task, and points
 * HttpClientStorage's shared handler at it. Dispose restores the earlier handler and stops the
 * listener, so it belongs in a using block, which restores the handler even when a test fails.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Host.Net;
using Skeleton.Mobile.Framework.Data.Http.Tools;

namespace Fenrilor.Tests.Framework
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 with a free port that answers every request with one reply and keeps the
    /// last request. While it runs, the shared HTTP client sends to it through the host's handler, the way the
    /// app reaches this machine.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly HttpMessageHandler previousHandler;

        public LocalServer(int status, string contentType, string reply)
        {
            // A TcpListener bound to port 0 gets a free port from the OS, and it is stopped at
            // once so HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Loops until Stop, after which GetContextAsync throws and the task ends.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    // Each request overwrites these properties, so after several requests they
                    // describe the last one.
                    Method = context.Request.HttpMethod;
                    PathAndQuery = context.Request.RawUrl;
                    ContentType = context.Request.ContentType;
                    SoapAction = context.Request.Headers["SOAPAction"];
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    {
                        Body = reader.ReadToEnd();
                    }

                    // Every request gets the status, content type and body that were passed to the
                    // constructor.
                    byte[] data = Encoding.UTF8.GetBytes(reply);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = contentType;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
            });

            // The previous handler is kept so Dispose can put it back for other tests.
            previousHandler = HttpClientStorage.MessageHandler;
            // Requests keep the path and query the managers build, while the host part goes to
            // this port, as the REST tests' path checks rely on.
            HttpClientStorage.MessageHandler = new ServerHandler(new Uri($"http://127.0.0.1:{port}/"));
        }

        public string Method { get; private set; }

        public string PathAndQuery { get; private set; }

        public string ContentType { get; private set; }

        public string SoapAction { get; private set; }

        public string Body { get; private set; }

        public void Dispose()
        {
            // The handler is restored before the listener stops, so later requests are no longer
            // routed to this port.
            HttpClientStorage.MessageHandler = previousHandler;
            listener.Stop();
        }
    }
}
