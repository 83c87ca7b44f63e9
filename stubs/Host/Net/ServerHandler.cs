// Stands in for the phone's way out to the internet: each request goes to the host's --server instead of
// the address the code names, path and query kept; redirects are followed through the same rule, except for a
// web view, which reports each one to the page itself.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Host.Net
{
    public class ServerHandler : DelegatingHandler
    {
        private const int MaxRedirects = 50;
        private static int inFlight;
        private readonly Uri server;
        private readonly bool followRedirects;

        /// <summary>
        /// Without followRedirects (a web view's handler) a redirect comes back as it is, and cookies are left to
        /// the caller, which keeps them by the addresses the code names.
        /// </summary>
        public ServerHandler(Uri server, bool followRedirects = true) : base(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = followRedirects })
        {
            this.server = server;
            this.followRedirects = followRedirects;
        }

        /// <summary>
        /// The requests of all handlers still waiting for their answer.
        /// </summary>
        public static int InFlight => Volatile.Read(ref inFlight);

        /// <summary>
        /// The address with the server's scheme, host and port.
        /// </summary>
        public Uri Rewrite(Uri uri)
        {
            return new UriBuilder(uri) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref inFlight);
            try
            {
                return await Send(request, cancellationToken);
            }
            finally
            {
                Interlocked.Decrement(ref inFlight);
            }
        }

        private async Task<HttpResponseMessage> Send(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Uri named = request.RequestUri;
            request.RequestUri = Rewrite(named);
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            for (int i = 0; followRedirects && i < MaxRedirects && IsRedirect(response.StatusCode) && response.Headers.Location != null; i++)
            {
                named = new Uri(named, response.Headers.Location);
                bool keepMethod = response.StatusCode == HttpStatusCode.TemporaryRedirect || response.StatusCode == HttpStatusCode.PermanentRedirect;
                HttpRequestMessage next = new HttpRequestMessage(keepMethod ? request.Method : HttpMethod.Get, Rewrite(named)) { Content = keepMethod ? request.Content : null };
                foreach (var header in request.Headers)
                {
                    next.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                request = next;
                response.Dispose();
                response = await base.SendAsync(request, cancellationToken);
            }
            return response;
        }

        public static bool IsRedirect(HttpStatusCode code) => (int)code >= 300 && (int)code < 400 && code != HttpStatusCode.NotModified;
    }
}
