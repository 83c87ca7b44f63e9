/*
 * Supplies the framework configuration factory with this app's IConfig, its two web service
 * entries and the ids for the default and notification services. Both ids are 1, which matches the
 * Production entry. RunningEnvironment derives its label from the default id.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Data.Interfaces;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService.Models;

namespace Skeleton.Mobile.Fenrilor.Backend.Configuration
{
    public class FenrilorConfigurationFactory : AbsConfigurationFactory
    {
        #region Skeleton Framework

        /// <summary>
        /// Each read builds a new FenrilorConfig instance.
        /// </summary>
        public override IConfig SFMConfiguration => new FenrilorConfig();

        #endregion

        #region Web Services

        public string RunningEnvironment
        {
            get
            {
                // With AppDefaultWebServiceId at 1 this returns Production; 0 or any other value
                // gives Test.
                if (AppDefaultWebServiceId == 1)
                    return "Production";
                else return "Test";
            }
        }

        /// <summary>
        /// Rebuilt on every read; entry ids 0 and 1 are what the byte ids below refer to.
        /// </summary>
        protected override List<WebServiceModel> AppWebServiceList
        {
            get
            {
                var webServicesList = new List<WebServiceModel>
                {
                    new WebServiceModel(0, "Test", "https://test.framework-dev.example/Fenrilor/FenrilorWebservice/api/", "http://www.framework-dev.example/app-framework"),
                    new WebServiceModel(1, "Production", "https://mobileapp.festival-app.example/ws/api/", "http://www.framework-dev.example/app-framework")
                };

                return webServicesList;
            }
        }

        /// <summary>
        /// Built on each read; it reuses id 0 but is kept outside AppWebServiceList.
        /// </summary>
        public WebServiceModel EventiveWebService =>
            new WebServiceModel(0, "Eventive", "https://api.eventive.org/", string.Empty);

        protected override byte AppDefaultWebServiceId => 1;
        protected override byte NotificationtWebServiceId => 1;

        #endregion
    }
}
