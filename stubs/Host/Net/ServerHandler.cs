// Stands in for the phone's way out to the internet: each request goes to the host's --server instead of
// the address the code names, path and query kept; redirects are followed through the same rule.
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
        private readonly Uri server;

        public ServerHandler(Uri server) : base(new HttpClientHandler { AllowAutoRedirect = false })
        {
            this.server = server;
        }

        /// <summary>
        /// The address with the server's scheme, host and port.
        /// </summary>
        public Uri Rewrite(Uri uri)
        {
            return new UriBuilder(uri) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Uri named = request.RequestUri;
            request.RequestUri = Rewrite(named);
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            for (int i = 0; i < MaxRedirects && IsRedirect(response.StatusCode) && response.Headers.Location != null; i++)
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

        private static bool IsRedirect(HttpStatusCode code) => (int)code >= 300 && (int)code < 400 && code != HttpStatusCode.NotModified;
    }
}
