/*
 * SOAP 1.1 client for the error service's IReportError interface, with one method per operation:
 * Report uploads a ReportInput and GetSettings fetches the size limits. Each call builds a new
 * SoapManager from the base repository's URL and namespace, runs the call's exception through
 * Validations.CheckWebServiceResult, and either returns the parsed result or throws the exception
 * it produced, which ErrorManager catches.
 */
using Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models;
using Skeleton.Mobile.Framework.Data.Soap.SoapWebRepository;
using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport
{
    class SkeletonErrorsWebRepository : SkeletonWebRepository
    {
        private const string WebServiceInterface = "IReportError";

        public SkeletonErrorsWebRepository(string webServiceURL, string xmlNamespace) : base(webServiceURL, xmlNamespace)
        {

        }

        public async Task<ReportOutput> SendReport(ReportInput reportInput, CancellationToken token)
        {
            SoapManager webServiceManager = new SoapManager(WebServiceURL, XmlNamespace, SoapManager.SoapVersion.Soap11, WebServiceInterface);

            // Report uploads may carry a database file and logs, so this call gets its own timeout
            // of 120, unlike GetSettings.
            webServiceManager.SetTimeout(120);

            var serviceResult = await webServiceManager.SendRequest<ReportOutput>("Report", reportInput, token);

            Exception ex = Validations.CheckWebServiceResult(serviceResult.Exception, false);

            if (ex == null)
            {
                return serviceResult?.Result;
            }
            else
            {
                throw ex;
            }
        }

        public async Task<WSSettings> GetSettings(CancellationToken token)
        {
            // Sent with no request body, since the operation takes no input.
            var serviceResult = await new SoapManager(WebServiceURL, XmlNamespace, SoapManager.SoapVersion.Soap11, WebServiceInterface).SendRequest<WSSettings>("GetSettings", null, token);

            Exception ex = Validations.CheckWebServiceResult(serviceResult.Exception, false);

            if (ex == null)
            {
                return serviceResult?.Result;
            }
            else
            {
                throw ex;
            }
        }
    }
}
