/*
 * Base for web repositories that check CheckStateManager.CanAccessWebService before every GET. The
 * base URL is read from the selected web service on each call, so a change of selection applies to
 * the next request. When access is refused, an Info record is logged and default(T) is returned,
 * which is null because T is a class, so callers must handle null.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Data.Rest.RestWebRepository;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Abstract
{
    internal abstract class AbsCheckingWebRepository
    {
        protected async Task<T> SendGetRequest<T>(string methodUrl, string parameters, bool withoutOutput = false) where T : class
        {
            var webService = new FenrilorConfigurationFactory().AppWebServiceConfiguration.SelectedWebService.URL;

            var restManager = new RestManager<T>(webService);
            var checkStateManager = new CheckStateManager();

            var canAccessWebService = await checkStateManager.CanAccessWebService();

            if (canAccessWebService)
            {
                return await restManager.SendGetRequest(methodUrl, parameters, withoutOutput);
            }

            ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, "AbsCheckingWebRepository - SendGetRequest returning null. Cannot access WS", "CheckStateManager.CanAccesWebService returned false", "SendGetRequest finished");
            return default(T);
        }

        /// <summary>
        /// Same access check as SendGetRequest, but sent through SkeletonRestManager and without
        /// the withoutOutput option.
        /// </summary>
        protected async Task<T> SendSkeletonGetRequest<T>(string methodUrl, string parameters) where T : class
        {
            var webService = new FenrilorConfigurationFactory().AppWebServiceConfiguration.SelectedWebService.URL;

            var restManager = new SkeletonRestManager<T>(webService);
            var checkStateManager = new CheckStateManager();

            var canAccessWebService = await checkStateManager.CanAccessWebService();

            if (canAccessWebService)
            {
                return await restManager.SendGetRequest(methodUrl, parameters);
            }

            ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, "AbsCheckingWebRepository - SendSkeletonGetRequest returning null. Cannot access WS", "CheckStateManager.CanAccesWebService returned false", "SendSkeletonGetRequest finished");
            return default(T);
        }
    }
}
