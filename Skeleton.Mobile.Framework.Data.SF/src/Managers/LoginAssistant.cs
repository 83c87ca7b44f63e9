using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Managers
{
    /// <summary>
    /// Holds the signed-in session of TUser, shared by every repository of the same TUser.
    /// </summary>
    public static class LoginAssistant<TUser> where TUser : User
    {
        /// <summary>
        /// Signed-in user; null when nobody is signed in.
        /// </summary>
        public static TUser User { get; set; }

        /// <summary>
        /// Repository that renews the session.
        /// </summary>
        public static IUserWebRepository UserWebRepository { get; set; }

        /// <summary>
        /// Renews the session of the signed-in user. Returns the error instead of throwing, or null
        /// when the session is valid.
        /// </summary>
        public static async Task<Exception> CheckAndRefreshLogin(CancellationToken token)
        {
            TUser user = User;

            if (user == null || user.IdLogin == Guid.Empty)
            {
                return new UserLoggedOutException();
            }

            try
            {
                await UserWebRepository.RefreshLogin(user.IdLogin, token);
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
