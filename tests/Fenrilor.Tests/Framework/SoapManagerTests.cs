/*
 * Tests SoapManager against a LocalServer that returns a fixed status, content type and body and
 * records what it received. A SOAP 1.2 call must send its input serialized under its XmlRoot name
 * with the action in the body, and read the integer from RegisterClientResult. A SOAP 1.1 fault
 * with status 500 must come back in ServiceResult.Exception as a ValidationException carrying the
 * server's message, with the action in the SOAPAction header. A 503 reply must be thrown as
 * ServiceUnavailableException rather than returned.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.Soap.Models;
using Skeleton.Mobile.Framework.Data.Soap.SoapWebRepository;
using Xunit;

namespace Fenrilor.Tests.Framework
{
    public class SoapManagerTests
    {
        /// <summary>
        /// Used in the canned replies and in the expected action strings alike.
        /// </summary>
        private const string Namespace = "http://www.framework-dev.example/app-framework";

        /// <summary>
        /// The input is serialized under this root name, and its properties become child elements
        /// such as ClientID.
        /// </summary>
        [XmlRoot("registerClientInput")]
        public class RegisterInput
        {
            public string ClientID { get; set; }
        }

        public SoapManagerTests()
        {
            // xUnit makes a new instance for each test, so this runs before every test in the
            // class.
            Assert.NotNull(TestHost.Device);
        }

        [Fact]
        public async Task Soap12ReplyIsReadFromTheMethodResult()
        {
            string reply = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body>"
                + "<RegisterClientResponse xmlns=\"" + Namespace + "\"><RegisterClientResult>12</RegisterClientResult></RegisterClientResponse>"
                + "</s:Body></s:Envelope>";
            using (LocalServer server = new LocalServer(200, "application/soap+xml", reply))
            {
                // No interface name is passed here, and the action is expected under
                // IApplicationWebservice.
                SoapManager manager = new SoapManager("https://mobileapp.festival-app.example/ws/api/", Namespace, SoapManager.SoapVersion.Soap12);
                ServiceResult<int> result = await manager.SendRequest<int>("RegisterClient", new RegisterInput { ClientID = "cs-CZ" }, CancellationToken.None);

                Assert.Null(result.Exception);
                Assert.Equal(12, result.Result);
                // StartsWith allows parameters after the media type in the header.
                Assert.StartsWith("application/soap+xml", server.ContentType);
                Assert.Contains("<ClientID>cs-CZ</ClientID>", server.Body);
                Assert.Contains(Namespace + "/IApplicationWebservice/RegisterClient", server.Body);
            }
        }

        [Fact]
        public async Task SoapFaultBecomesValidationExceptionWithTheServerMessage()
        {
            string fault = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault>"
                + "<faultcode>s:Client</faultcode><faultstring xml:lang=\"cs-CZ\">Neplatný vstup</faultstring>"
                + "<detail><ExceptionDetail xmlns=\"http://schemas.datacontract.org/2004/07/System.ServiceModel\">"
                + "<Message>Neplatný vstup</Message><StackTrace></StackTrace><Type>Server.InvalidInput</Type></ExceptionDetail></detail>"
                + "</s:Fault></s:Body></s:Envelope>";
            using (LocalServer server = new LocalServer(500, "text/xml", fault))
            {
                // The fourth argument is the interface name that appears in the expected
                // SOAPAction below.
                SoapManager manager = new SoapManager("https://errorreport.framework-dev.example/ReportError.svc", Namespace, SoapManager.SoapVersion.Soap11, "IReportError");
                ServiceResult<int> result = await manager.SendRequest<int>("Report", new RegisterInput(), CancellationToken.None);

                // The fault is not thrown; it is returned in the result's Exception.
                ValidationException ex = Assert.IsType<ValidationException>(result.Exception);
                // Exactly one validation is expected, and its display name is the fault's message
                // text.
                Assert.Equal("Neplatný vstup", Assert.Single(ex.Validations).DisplayName);
                Assert.Equal(Namespace + "/IReportError/Report", server.SoapAction);
            }
        }

        [Fact]
        public async Task ServiceUnavailableIsThrownWithTheReply()
        {
            // An HTML body with a line break; the message must contain the second line too.
            using (new LocalServer(503, "text/html", "<body>Údržba\nZa hodinu</body>"))
            {
                SoapManager manager = new SoapManager("https://mobileapp.festival-app.example/ws/api/", Namespace, SoapManager.SoapVersion.Soap12);

                // Unlike the fault case, this status makes SendRequest throw instead of returning
                // a result.
                ServiceUnavailableException ex = await Assert.ThrowsAsync<ServiceUnavailableException>(() => manager.SendRequest<int>("RegisterClient", new RegisterInput(), CancellationToken.None));
                Assert.Contains("Za hodinu", ex.Message);
            }
        }
    }
}
