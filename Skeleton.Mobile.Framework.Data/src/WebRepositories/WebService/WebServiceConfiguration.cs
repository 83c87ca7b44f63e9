using System.Collections.Generic;
using System.Linq;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService.Models;

namespace Skeleton.Mobile.Framework.Data.WebRepositories.WebService
{
    /// <summary>
    /// The web services to choose from and the chosen one; the choice is kept in the settings, so
    /// every read gives the service selected at that moment.
    /// </summary>
    public class WebServiceConfiguration
    {
        private readonly string settingsKey;
        private readonly int defaultWebServiceId;

        public WebServiceConfiguration(string settingsKey, List<WebServiceModel> webServices, int defaultWebServiceId)
        {
            this.settingsKey = settingsKey;
            this.WebServices = webServices;
            this.defaultWebServiceId = defaultWebServiceId;
        }

        public List<WebServiceModel> WebServices { get; private set; }

        /// <summary>
        /// The chosen service; the default one until another is chosen.
        /// </summary>
        public WebServiceModel SelectedWebService
        {
            get
            {
                int id = Device.Device.Instance.Settings.GetVariable(this.settingsKey, this.defaultWebServiceId);
                return this.WebServices.FirstOrDefault(x => x.ID == id) ?? this.WebServices.FirstOrDefault(x => x.ID == this.defaultWebServiceId);
            }
            set
            {
                Device.Device.Instance.Settings.SetVariable(value.ID, this.settingsKey);
            }
        }
    }
}
