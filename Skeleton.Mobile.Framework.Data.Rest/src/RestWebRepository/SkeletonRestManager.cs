using System.Collections.Generic;

namespace Skeleton.Mobile.Framework.Data.Rest.RestWebRepository
{
    /// <summary>
    /// REST manager of a Skeleton web API, whose methods are named as paths ("/Client/Register")
    /// under the address of the service.
    /// </summary>
    public class SkeletonRestManager<T> : RestManager<T>
    {
        public SkeletonRestManager(string baseUrl, string authorizationToken = "", Dictionary<string, string> headers = null)
            : base(baseUrl, authorizationToken, headers)
        {
        }

        /// <summary>
        /// Joins the address and the method with exactly one slash.
        /// </summary>
        protected override string GetUrl(string methodUrl, string parameters)
        {
            return BaseUrl.TrimEnd('/') + "/" + methodUrl.TrimStart('/') + parameters;
        }
    }
}
