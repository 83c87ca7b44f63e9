using System.Collections.Generic;
using Skeleton.Mobile.Framework.Data.Interfaces;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService.Models;

namespace Skeleton.Mobile.Framework.Data.Configuration
{
    /// <summary>
    /// Configuration of an application: its framework settings and the web services it calls.
    /// </summary>
    public abstract class AbsConfigurationFactory
    {
        public abstract IConfig SFMConfiguration { get; }

        /// <summary>
        /// Services of the application; the notification service is one of them too.
        /// </summary>
        protected abstract List<WebServiceModel> AppWebServiceList { get; }

        protected abstract byte AppDefaultWebServiceId { get; }

        protected abstract byte NotificationtWebServiceId { get; }

        /// <summary>
        /// Services that take error reports.
        /// </summary>
        protected virtual List<WebServiceModel> ErrorReportWebServiceList
        {
            get
            {
                return new List<WebServiceModel>
                {
                    new WebServiceModel(0, "Production", "https://errorreport.framework-dev.example/ReportError.svc", "http://www.framework-dev.example/app-framework")
                };
            }
        }

        protected virtual byte ErrorReportDefaultWebServiceId => 0;

        public WebServiceConfiguration AppWebServiceConfiguration => new WebServiceConfiguration("AppWebServiceId", this.AppWebServiceList, this.AppDefaultWebServiceId);

        public WebServiceConfiguration NotificationServiceConfiguration => new WebServiceConfiguration("NotificationWebServiceId", this.AppWebServiceList, this.NotificationtWebServiceId);

        public WebServiceConfiguration ErrorReportWebServiceConfiguration => new WebServiceConfiguration("ErrorReportWebServiceId", this.ErrorReportWebServiceList, this.ErrorReportDefaultWebServiceId);
    }
}
