/*
 * Holds one web service's identifier, name, address and XML namespace, all fixed when it is built;
 * ToString gives the name, so a list of these models shows names.
 */
namespace Skeleton.Mobile.Framework.Data.WebRepositories.WebService.Models
{
    /// <summary>
    /// One web service the application can use.
    /// </summary>
    public class WebServiceModel
    {
        public WebServiceModel(int id, string name, string url, string xmlNamespace)
        {
            this.ID = id;
            this.Name = name;
            this.URL = url;
            this.XmlNamespace = xmlNamespace;
        }

        /// <summary>
        /// WebServiceConfiguration stores this number in the settings and matches it to find the
        /// selected service.
        /// </summary>
        public int ID { get; private set; }

        public string Name { get; private set; }

        public string URL { get; private set; }

        public string XmlNamespace { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
