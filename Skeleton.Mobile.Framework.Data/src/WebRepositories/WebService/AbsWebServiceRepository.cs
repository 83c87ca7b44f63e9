using System.ServiceModel;

namespace Skeleton.Mobile.Framework.Data.WebRepositories.WebService
{
    /// <summary>
    /// Base of the repositories that call a WCF service of the configuration.
    /// </summary>
    public abstract class AbsWebServiceRepository<Service, Validations, TChanel>
        where Service : ClientBase<TChanel>, new()
        where Validations : ResultValidations, new()
        where TChanel : class
    {
        public AbsWebServiceRepository(WebServiceConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        protected WebServiceConfiguration Configuration { get; private set; }
    }
}
