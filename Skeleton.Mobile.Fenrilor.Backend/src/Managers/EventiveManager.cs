/*
 * Manages an Eventive account session and the tickets of that account kept in a local database.
 * Both Login overloads store the returned user in SecureStore and on UserManager, then start
 * TryRefreshMyTickets. That method downloads the tickets, reconciles them into
 * EventiveTicketDatabase and forces a schedule data refresh. Logout undoes this by deleting the
 * stored user and clearing the tickets, and DownloadTickets calls it when the service rejects the
 * token. Failures are handled and logged inside each method and come back as false, null or
 * nothing, rather than as thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.AccountStorage;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class EventiveManager : AbsManager
    {
        /// <summary>
        /// Being async void, this cannot be awaited, so callers continue at once and its exceptions
        /// do not reach them. When no user is logged in, TryOfflineEventiveLogin is attempted
        /// before giving up.
        /// </summary>
        public static async void TryRefreshMyTickets()
        {
            if (!UserManager.Instance.IsEventiveLoggedIn)
            {
                await UserManager.Instance.TryOfflineEventiveLogin();
            }

            if (UserManager.Instance.IsEventiveLoggedIn)
            {
                EventiveManager manager = new EventiveManager();
                var tickets = await manager.DownloadTickets(UserManager.Instance.CurrentEventiveUser);
                if (tickets != null)
                {
                    await manager.UpdateTickets(tickets);
                }

                // The schedule refresh runs even when the download returned null.
                await DataManager.ForceScheduleDataRefresh();
            }
        }

        public async Task<bool> Login(string email, string password)
        {
            EventiveWebRepository webRepository = new EventiveWebRepository();
            try
            {
                EventiveUser user = await webRepository.LoginUser(email, password);
                if (user != null)
                {
                    await SecureStore.SaveEventiveUser(user);
                    UserManager.Instance.CurrentEventiveUser = user;
                    // The refresh is started without waiting, so true is returned before the
                    // tickets have been refreshed.
                    TryRefreshMyTickets();

                    return true;
                }
            }
            catch (Exception ex)
            {
                await HandleException(ex);

                await ErrorLog.Instance.AddExceptionRecord(true, ex);
            }
            // A null user from the service and any exception both end here with false.
            return false;
        }

        public async Task<bool> Login(string fenrilorToken)
        {
            EventiveWebRepository webRepository = new EventiveWebRepository();
            try
            {
                // This follows the same flow as the email login, but the service also receives the
                // bucket and API key from BackendConfigurationFactory.
                EventiveUser user = await webRepository.LoginUserWithFenrilorToken(fenrilorToken, BackendConfigurationFactory.EventiveBucket, BackendConfigurationFactory.EventiveApiKey);
                if (user != null)
                {
                    await SecureStore.SaveEventiveUser(user);
                    UserManager.Instance.CurrentEventiveUser = user;
                    TryRefreshMyTickets();

                    return true;
                }
            }
            catch (Exception ex)
            {
                await HandleException(ex);

                await ErrorLog.Instance.AddExceptionRecord(true, ex);
            }
            return false;
        }

        public async Task<bool> Logout()
        {
            try
            {
                SecureStore.DeleteEventiveUser();
                UserManager.Instance.CurrentEventiveUser = null;

                // ClearTickets handles its own exceptions, so a failure there still lets Logout
                // return true.
                await ClearTickets();
                await DataManager.ForceScheduleDataRefresh();
                return true;
            }
            catch (Exception ex)
            {
                await HandleException(ex);

                await ErrorLog.Instance.AddExceptionRecord(true, ex);
            }
            return false;
        }

        public async Task<List<Ticket>> GetTickets()
        {
            EventiveTicketDatabase database = new EventiveTicketDatabase();

            try
            {
                return await database.GetAllTickets();
            }
            catch (Exception ex)
            {
                await HandleException(ex);

                await ErrorLog.Instance.AddExceptionRecord(true, ex);
            }

            // Reached only after the database read threw and was handled.
            return null;
        }

        public async Task ClearTickets()
        {
            EventiveTicketDatabase database = new EventiveTicketDatabase();

            try
            {
                await database.DeleteAllTickets();
            }
            catch (Exception ex)
            {
                await HandleException(ex);

                await ErrorLog.Instance.AddExceptionRecord(true, ex);
            }
        }

        async Task<List<Ticket>> DownloadTickets(EventiveUser user = null)
        {
            EventiveWebRepository webRepository = new EventiveWebRepository();

            try
            {
                // With no user passed, the stored user is loaded. A missing user or a blank token
                // yields null without any request being made.
                if (user == null)
                {
                    user = await SecureStore.LoadEventiveUser();
                }

                if (!String.IsNullOrWhiteSpace(user?.Token))
                {
                    return await webRepository.GetMyTickets(user.Token, BackendConfigurationFactory.EventiveBucket, BackendConfigurationFactory.EventiveApiKey);
                }

                return null;
            }
            catch (Exception ex)
            {
                // Because && binds tighter than ||, this matches a VerificationException, or a
                // ValidationException whose first validation names a property containing "token"
                // in any letter case. Such an error is treated as a rejected token: the user is
                // logged out, and the error is logged without HandleException.
                if (ex is VerificationException ||
                    ex is ValidationException validationEx && validationEx.Validations != null && validationEx.Validations.Length > 0 && validationEx.Validations[0].Property.ToLower().Contains("token"))
                {
                    //! token is invalid - log user out
                    await Logout();
                    await ErrorLog.Instance.AddExceptionRecord(false, ex);
                }
                else
                {
                    await HandleException(ex);

                    await ErrorLog.Instance.AddExceptionRecord(true, ex);
                }
            }

            return null;
        }

        async Task UpdateTickets(List<Ticket> tickets)
        {
            EventiveTicketDatabase database = new EventiveTicketDatabase();

            try
            {
                //! Delete obsolete tickets
                var dbTickets = await database.GetAllTickets();
                if (dbTickets != null)
                {
                    // For example, with stored tickets 1, 2, 3 and downloaded tickets 2, 4,
                    // tickets 1 and 3 are deleted here, then 2 and 4 are inserted or updated. An
                    // empty downloaded list removes every stored ticket.
                    var obsoleteTickets = dbTickets.Where(x => !tickets.Exists(y => y.TicketId == x.TicketId)).ToList();
                    await database.DeleteTickets(obsoleteTickets);
                }

                //! update tickets
                await database.InsertOrUpdateTickets(tickets);
            }
            catch (Exception ex)
            {
                await HandleException(ex);

                await ErrorLog.Instance.AddExceptionRecord(true, ex);
            }
        }
    }
}
