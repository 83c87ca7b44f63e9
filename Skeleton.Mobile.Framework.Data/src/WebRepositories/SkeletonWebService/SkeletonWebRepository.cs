using Skeleton.Mobile.Framework.Data.WebRepositories.WebService;

namespace Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService
{
    /// <summary>
    /// Base of the repositories of a Skeleton web service at one address.
    /// </summary>
    public abstract class SkeletonWebRepository
    {
        protected SkeletonWebRepository(string webServiceURL, string xmlNamespace)
        {
            this.WebServiceURL = webServiceURL;
            this.XmlNamespace = xmlNamespace;
            this.Validations = new ResultValidations();
        }

        public string WebServiceURL { get; private set; }

        public string XmlNamespace { get; private set; }

        protected ResultValidations Validations { get; private set; }
    }
}
