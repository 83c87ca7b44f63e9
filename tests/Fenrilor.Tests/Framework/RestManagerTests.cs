/*
 * Checks RestManager and SkeletonRestManager against LocalServer. It covers the HTTP method, path
 * and query they send, the JSON body of a post, how JSON replies are read into Reply, and which
 * framework exception each error status or non-JSON reply becomes. Of the configured base address
 * only the path matters, since LocalServer's handler sends every request to the local port.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.Rest.RestWebRepository;
using Skeleton.Mobile.Framework.Device.Exceptions;
using Skeleton.Mobile.Framework.Tools.Nullable;
using Xunit;

namespace Fenrilor.Tests.Framework
{
    public class RestManagerTests
    {
        public class Reply
        {
            public string Message { get; set; }

            public int? ID { get; set; }
        }

        public RestManagerTests()
        {
            // Creates the shared device before any manager is built in a test.
            Assert.NotNull(TestHost.Device);
        }

        [Fact]
        public async Task GetSendsMethodAndParametersAndReadsTheJsonReply()
        {
            using (LocalServer server = new LocalServer(200, "application/json", "{\"Message\":\"ok\",\"ID\":7}"))
            {
                Reply reply = await new RestManager<Reply>("https://mobileapp.festival-app.example/ws/api/", "", null)
                    .SendGetRequest("CheckState", "?Key=k&Lang=cs-CZ");

                Assert.Equal("GET", server.Method);
                // The method name and query string are appended to the base path exactly as given.
                Assert.Equal("/ws/api/CheckState?Key=k&Lang=cs-CZ", server.PathAndQuery);
                Assert.Equal("ok", reply.Message);
                Assert.Equal(7, reply.ID);
            }
        }

        [Fact]
        public async Task SkeletonPostJoinsThePathOnceAndSendsJson()
        {
            using (LocalServer server = new LocalServer(200, "application/json", "{\"ID\":5}"))
            {
                Reply reply = await new SkeletonRestManager<Reply>("https://mobileapp.festival-app.example/ws/api/", "", null)
                    .SendPostRequest("/Client/Register", new { ClientID = "cs-CZ" });

                Assert.Equal("POST", server.Method);
                // The route's leading slash and the base address's trailing slash give one slash
                // in the path, not two.
                Assert.Equal("/ws/api/Client/Register", server.PathAndQuery);
                Assert.StartsWith("application/json", server.ContentType);
                // The anonymous object is sent with its property names exactly as written.
                Assert.Equal("{\"ClientID\":\"cs-CZ\"}", server.Body);
                Assert.Equal(5, reply.ID);
            }
        }

        [Theory]
        [InlineData(503, typeof(ServiceUnavailableException))]
        [InlineData(500, typeof(InternalServerErrorException))]
        [InlineData(403, typeof(VerificationException))]
        [InlineData(404, typeof(NetworkConnectionError))]
        public async Task ErrorStatusBecomesTheFrameworkException(int status, Type expected)
        {
            using (new LocalServer(status, "text/html", "<body>Maintenance\nBack soon</body>"))
            {
                Exception ex = await Record.ExceptionAsync(() => new RestManager<Reply>("https://api.eventive.org/").SendGetRequest("people/self/tickets", "?token=t"));

                Assert.IsType(expected, ex);
                // The exception message carries the reply's text, here its second line.
                Assert.Contains("Back soon", ex.Message);
            }
        }

        [Fact]
        public async Task ReplyThatIsNoJsonBecomesBadContentWithTheReply()
        {
            using (new LocalServer(200, "text/html", "<html>login</html>"))
            {
                BadContentFormatException ex = await Assert.ThrowsAsync<BadContentFormatException>(() => new RestManager<Reply>("https://api.eventive.org/").SendGetRequest("people/self/tickets", ""));

                // The raw reply is kept on the exception as Content.
                Assert.Equal("<html>login</html>", ex.Content);
            }
        }
    }
}
