/*
 * Swaps HttpClientStorage.MessageHandler for the length of a using block, so framework calls reach
 * a test delegate instead of the network. It also supplies a configuration that points the app and
 * error-report services at fixed test URLs. The constructor installs the handler, and SendAsync
 * records each request with its body as text before asking the delegate for the reply. Dispose
 * puts back the handler that was in place when the object was made, so tests create one per block
 * and read Requests after their calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Data.Http.Tools;
using Skeleton.Mobile.Framework.Data.Interfaces;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService.Models;

namespace Fenrilor.Tests.Framework
{
    /// <summary>
    /// Answers the shared HTTP client's requests in place of the network, through the handler that the
    /// host gives the framework; each request is kept with its body.
    /// </summary>
    public sealed class SFFakeNetwork : HttpMessageHandler, IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the handler in
        /// place before this instance replaces it.
        /// </summary>
        private readonly HttpMessageHandler previous = HttpClientStorage.MessageHandler;
        private readonly Func<HttpRequestMessage, string, HttpResponseMessage> answer;

        public SFFakeNetwork(Func<HttpRequestMessage, string, HttpResponseMessage> answer)
        {
            this.answer = answer;
            HttpClientStorage.MessageHandler = this;
        }

        /// <summary>
        /// Requests in the order they were sent; tests rely on that order when they use Single or
        /// Last.
        /// </summary>
        public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new List<(HttpRequestMessage, string)>();

        public static HttpResponseMessage Reply(string body, HttpStatusCode status = HttpStatusCode.OK)
        {
            // The reply carries the text as UTF-8 content, and its status defaults to 200 OK.
            return new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8) };
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The body is read before the delegate runs so both the delegate and later assertions
            // can inspect it; it is null when the request has no content.
            string body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
            Requests.Add((request, body));
            return answer(request, body);
        }

        /// <summary>
        /// Listing IDisposable again with an explicit implementation makes a using block run this
        /// restore instead of HttpMessageHandler's own Dispose.
        /// </summary>
        void IDisposable.Dispose() => HttpClientStorage.MessageHandler = previous;
    }

    /// <summary>
    /// An app's configuration with one service of each kind.
    /// </summary>
    public class SFTestConfiguration : AbsConfigurationFactory, IConfig
    {
        /// <summary>
        /// Tests compare request URLs and action strings against these constants, so changing one
        /// changes what the assertions expect.
        /// </summary>
        public const string AppUrl = "https://app.test/ws/api/";
        public const string ReportUrl = "https://report.test/ReportError.svc";
        public const string Namespace = "http://www.test/app-framework";

        public bool UseNotificationWebApi { get; set; }

        public bool DateLogoutInUTC => false;

        public override IConfig SFMConfiguration => this;

        /// <summary>
        /// A single app service with id 1; it is both the default service and the notification
        /// service below.
        /// </summary>
        protected override List<WebServiceModel> AppWebServiceList => new List<WebServiceModel> { new WebServiceModel(1, "App", AppUrl, Namespace) };

        protected override byte AppDefaultWebServiceId => 1;

        protected override byte NotificationtWebServiceId => 1;

        /// <summary>
        /// The error-report service has id 0 and shares the app's namespace but not its URL.
        /// </summary>
        protected override List<WebServiceModel> ErrorReportWebServiceList => new List<WebServiceModel> { new WebServiceModel(0, "Reports", ReportUrl, Namespace) };
    }
}
