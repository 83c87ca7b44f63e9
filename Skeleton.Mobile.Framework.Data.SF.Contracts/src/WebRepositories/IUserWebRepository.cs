/*
 * Contract for account operations against the web service: signing in by credentials, by
 * persistent Guid or by external id, fetching login details, editing and registering users,
 * changing or resetting passwords, refreshing and ending a login. The three login methods return a
 * LoginResult; LoginDetail takes a User, and the edit, logout, refresh and password-change calls
 * take an idLogin Guid.
 */
using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories
{
	public interface IUserWebRepository
    {
        Task<LoginResult> Login(string username, string password, string appSignature, bool isPersistent, CancellationToken token);
        /// <summary>
        /// Overload taking a Guid in place of username, password and persistence flag.
        /// </summary>
        Task<LoginResult> Login(Guid idLoginPersistent, string appSignature, CancellationToken token);
        Task<LoginResult> LoginExternal(string externalId, string idExternalApplicationLogin, string appSignature, string hash, bool isPersistant, CancellationToken token);
        Task<User> LoginDetail(User user, bool dateLogoutInUTC, CancellationToken token);
        Task EditUser(string displayName, string userName, string email, string phone, Guid idLogin, CancellationToken token);
        Task Logout(Guid idLogin, CancellationToken token);
        Task RefreshLogin(Guid idLogin, CancellationToken token);
        Task ChangePassword(string password, string passwordOld, Guid idLogin, CancellationToken token);
        Task ResetPassword(string email, string userName, string hash, CancellationToken token);
        Task<int?> NewRegistration(string displayName, string userName, string email, string password, string phone, string hash, CancellationToken token);
        Task<int?> NewRegistration(string displayName, string userName, string idLoginExternalApplication, string externalId, string email, string phone, string hash, CancellationToken token);
    }
}
