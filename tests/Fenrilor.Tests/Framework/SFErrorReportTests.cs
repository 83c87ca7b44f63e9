/*
 * Drives ErrorManager.SendReport against the fake network, which answers a GetSettings call with
 * the server's size limits and a Report call with an ID. The first test writes a log, sends a
 * report with it and parses the last request's SOAP body. It checks the error fields, and it
 * checks that the attached log is cut to the allowed size, keeping its newest bytes. The second
 * test fails the settings call with HTTP 500 and expects the report never to be sent and the
 * result to be UploadError.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models;
using Skeleton.Mobile.Framework.Error.Log;
using Xunit;

namespace Fenrilor.Tests.Framework
{
    public class SFErrorReportTests
    {
        /// <summary>
        /// Data-contract namespace of the report's fields; it is used both to build the fake
        /// replies and to read elements out of the request body.
        /// </summary>
        private static readonly XNamespace Report = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError";

        /// <summary>
        /// Exposes the protected WriteRecord so the test can put records into the log file named
        /// report-test.txt, which is the attachment name checked below.
        /// </summary>
        private class NoteLog : Log
        {
            public NoteLog() : base("report-test.txt")
            {
            }

            public Task Write(string record) => WriteRecord(record);
        }

        /// <summary>
        /// Builds a SOAP 1.1 reply whose method result holds the given elements under the prefix a,
        /// bound to the report namespace; Envelope("Report", "&lt;a:ID&gt;7&lt;/a:ID&gt;") gives
        /// ReportResponse/ReportResult/a:ID with the value 7.
        /// </summary>
        private static string Envelope(string method, string result)
        {
            return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + $"<{method}Response xmlns=\"{SFTestConfiguration.Namespace}\"><{method}Result xmlns:a=\"{Report}\">{result}</{method}Result></{method}Response>"
                + "</s:Body></s:Envelope>";
        }

        [Fact]
        public async Task ReportCarriesTheErrorAndTheLogCutToTheServersLimit()
        {
            var device = TestHost.Device;
            var log = new NoteLog();
            await log.ResizeLog(0);
            // The first record alone is over 3000 bytes, far more than the 512 the report may
            // carry, so the cut has to drop the start of the log.
            await log.Write("oldest " + new string('x', 3000));
            await log.Write("newest");

            var report = new ErrorReportModel(new InvalidOperationException("boom"), "Fenrilor", "1.2") { Comment = "it broke", Email = "a@b.test" };
            ReportResult result;
            // The reply is chosen by the SOAPAction header: GetSettings gets MaxRequestSize 2 and
            // RequestExpense 50, and any other action gets ID 7.
            using (var network = new SFFakeNetwork((request, body) => SFFakeNetwork.Reply(request.Headers.GetValues("SOAPAction").Single().EndsWith("/GetSettings")
                ? Envelope("GetSettings", "<a:MaxRequestSize>2</a:MaxRequestSize><a:RequestExpense>50</a:RequestExpense>")
                : Envelope("Report", "<a:ID>7</a:ID>"))))
            {
                result = await new ErrorManager().SendReport(report, null, new SFTestConfiguration(), CancellationToken.None, true, log, null);

                // Last is used because the settings request is sent before the report.
                var (request, body) = network.Requests.Last();
                Assert.Equal(SFTestConfiguration.ReportUrl, request.RequestUri.ToString());
                Assert.Equal(SFTestConfiguration.Namespace + "/IReportError/Report", request.Headers.GetValues("SOAPAction").Single());
                // The input element is in the service namespace while its children are in the
                // report namespace, hence the two namespaces in the lookups.
                XElement input = XDocument.Parse(body).Descendants((XNamespace)SFTestConfiguration.Namespace + "reportInput").Single();
                Assert.Equal("Fenrilor", input.Element(Report + "ID_APLIKACE").Value);
                Assert.Equal("boom", input.Element(Report + "Error").Value);
                Assert.Equal("it broke", input.Element(Report + "Comment").Value);
                Assert.Equal("a@b.test", input.Element(Report + "Email").Value);
                Assert.Equal("true", input.Element(Report + "IsHidden").Value);
                Assert.EndsWith("Verze aplikace: 1.2", input.Element(Report + "OSVersion").Value);

                // (2 KiB - 50 %) shared by the two log slots gives 512 bytes, the newest ones.
                XElement file = input.Element(Report + "Logs").Elements().Single();
                Assert.Equal("report-test.txt", file.Element(Report + "Nazev").Value);
                // The attached file's content travels as base64 and is decoded here to count its
                // bytes.
                byte[] data = Convert.FromBase64String(file.Element(Report + "Data").Value);
                Assert.Equal(512, data.Length);
                // Only the tail is kept: the log ends with the last record and its line endings,
                // and the oldest record's start is gone.
                Assert.EndsWith("newest\n\n", Encoding.UTF8.GetString(data));
            }

            Assert.Equal(ReportResult.Success, result);
        }

        [Fact]
        public async Task NothingIsSentWhenTheServersLimitIsUnknown()
        {
            var device = TestHost.Device;
            // A report made from text rather than from an exception, with no log passed.
            var report = new ErrorReportModel("saved crash", "Fenrilor", "1.2");
            ReportResult result;
            // Every request gets HTTP 500, so the very first call fails.
            using (var network = new SFFakeNetwork((request, body) => SFFakeNetwork.Reply("Server Error", HttpStatusCode.InternalServerError)))
            {
                result = await new ErrorManager().SendReport(report, null, new SFTestConfiguration(), CancellationToken.None);

                // The only request seen is the settings call, which shows the report was not
                // attempted once the limit could not be read.
                Assert.EndsWith("/GetSettings", network.Requests.Single().Request.Headers.GetValues("SOAPAction").Single());
            }

            Assert.Equal(ReportResult.UploadError, result);
        }
    }
}
