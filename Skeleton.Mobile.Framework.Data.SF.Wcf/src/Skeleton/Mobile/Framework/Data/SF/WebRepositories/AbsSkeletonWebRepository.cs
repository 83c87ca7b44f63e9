/*
 * Extends the generic web-service repository with a user type TUser. It adds one helper that a
 * subclass can await before a service call to check and refresh the login through
 * LoginAssistant<TUser>.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using Skeleton.Mobile.Framework.Data.SF.Managers;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService;

namespace Skeleton.Mobile.Framework.Data.SF.WebRepositories
{
    public abstract class AbsSkeletonWebRepository<Service, Validations, TChanel, TUser> : AbsWebServiceRepository<Service, Validations, TChanel>
        where Service : ClientBase<TChanel>, new()
        where Validations : ResultValidations, new()
        where TChanel : class
        where TUser : User
    {
        public AbsSkeletonWebRepository(WebServiceConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// The outcome arrives as the task's Exception result, so callers should inspect the
        /// awaited value rather than rely on catch blocks alone.
        /// </summary>
        protected Task<Exception> CheckAndRefreshLogin(CancellationToken token)
        {
            return LoginAssistant<TUser>.CheckAndRefreshLogin(token);
        }
    }
}
