/*
 * Signs a user in to a remote REST service and fetches that user's tickets for one event bucket,
 * using the base URL from FenrilorConfigurationFactory's EventiveWebService setting. Sign-in works
 * either with email and password or with a bearer token. Each public method logs the call, sends
 * it through SendPostRequest or SendGetRequest, and logs the outcome. It then maps the
 * deserialized result: a populated error object becomes a ValidationException, missing details or
 * tickets give null, and otherwise the payload is copied into an EventiveUser or a list of Ticket.
 * Both send helpers build a new RestManager on every call and first ask CheckStateManager whether
 * the service can be reached; if it cannot, they log and return null, and the public methods' null
 * checks then return null too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Models;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.Rest.RestWebRepository;
using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Tools.Guid;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService
{
    #region Headers
    /// <summary>
    /// Auth WS
    /// </summary>
    internal class EventiveWebRepository
    {
        #endregion

        /// <summary>
        ///     Loguje uzivatele do Eventive
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        /// <exception cref="ValidationException"></exception>
        public async Task<EventiveUser> LoginUser(string email, string password)
        {
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                "email:" + email,
                "methodUrl: people/login; EventiveWebRepository.LoginUser - SendPostRequest",
                false);
            // Anonymous object passed to SendPostRequest as the request body; its member names
            // come from the parameter names, so renaming email or password also renames these
            // members.
            var data = new
            {
                email,
                password
            };

            // Resolves to null rather than throwing when CheckStateManager reports the service
            // unreachable, which is why every read below uses the null-conditional operator.
            EventiveLoginWSResult loginData = await SendPostRequest<EventiveLoginWSResult>("people/login", data);
            // The token is logged only after passing through GetMaskedToken, and both parts of the
            // message tolerate a null result.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                "token: " + loginData?.token?.GetMaskedToken() + ", error: " + loginData?.error?.code,
                "EventiveWebRepository.LoginUser  finished",
                false);
            #region Checks
            // An error object takes precedence even when details are also present: the service's
            // code goes into Property and its message into DisplayName.
            if (loginData?.error != null)
            {
                throw new ValidationException(new ValidateMessage
                {
                    DisplayName = loginData.error.message,
                    Property = loginData.error.code
                });
            }
            #endregion

            // Reached both when the result is null because the service was unreachable and when
            // the response has neither error nor details, so callers must handle a null user as
            // well as the exception.
            if (loginData?.details == null)
            {
                return null;
            }

            // Id and Token come from the top level of the response, and the other values come from
            // details.
            return new EventiveUser
            {
                Email = loginData.details.email,
                Id = loginData.id,
                Name = loginData.details.name,
                PhoneNumber = loginData.details.phone_number,
                Token = loginData.token
            };
        }

        /// <summary>
        ///     Loguje uzivatele do Eventive pres svuj token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        /// <exception cref="ValidationException"></exception>
        public async Task<EventiveUser> LoginUserWithFenrilorToken(string token, string eventiveBucket, string eventiveApiKey)
        {
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                "methodUrl: people/auth_fenrilor; EventiveWebRepository.LoginUserWithFenrilorToken - SendPostRequest",
                false);
            // The snake_case member names are written out here instead of being taken from the
            // parameter names as in LoginUser.
            var data = new
            {
                bearer_token = token,
                event_bucket = eventiveBucket,
                api_key = eventiveApiKey
            };

            // Returns null when the service is unreachable, as in LoginUser, but the result type
            // differs: it also carries event_buckets and has no phone field.
            EventiveLoginFenrilorWSResult loginData = await SendPostRequest<EventiveLoginFenrilorWSResult>("people/auth_fenrilor", data);
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                "token: " + loginData?.token?.GetMaskedToken() + ", error: " + loginData?.error?.code,
                "EventiveWebRepository.LoginUserWithFenrilorToken  finished",
                false);
            #region Checks
            if (loginData?.error != null)
            {
                throw new ValidationException(new ValidateMessage
                {
                    DisplayName = loginData.error.message,
                    Property = loginData.error.code
                });
            }
            #endregion

            if (loginData?.details == null)
            {
                return null;
            }

            // PhoneNumber is set to empty text because EventiveLoginFenrilorWSResult.Details has
            // no phone number; the other fields map as in LoginUser.
            return new EventiveUser
            {
                Email = loginData.details.email,
                Id = loginData.id,
                Name = loginData.details.name,
                PhoneNumber = string.Empty,
                Token = loginData.token
            };
        }

        /// <summary>
        ///     Vraci vstupenky prihlaseneho uzivatele z Eventive
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="eventiveBucket">The event bucket.</param>
        /// <param name="eventiveApiKey">The API key.</param>
        /// <returns></returns>
        /// <exception cref="ValidationException"></exception>
        public async Task<List<Ticket>> GetMyTickets(string token, string eventiveBucket, string eventiveApiKey)
        {
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                "methodUrl: people/self/tickets; EventiveWebRepository.GetMyTickets - SendGetRequest",
                false);
            // The query is built by plain concatenation, and conditions is a JSON object literal
            // that filters on the bucket; for example, a bucket abc yields
            // conditions={"event_bucket":"abc"}.
            EventiveMyTicketsWSResult myTickets = await SendGetRequest<EventiveMyTicketsWSResult>("people/self/tickets",
                "?token=" + token + "&api_key=" + eventiveApiKey + "&conditions={\"event_bucket\":\"" + eventiveBucket + "\"}");
            // Logs the number of tickets under the label token; a null array prints as an empty
            // value.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $"token: {myTickets?.tickets?.Length}, error: {myTickets?.error?.code}",
                "EventiveWebRepository.GetMyTickets  finished",
                false);
            #region Checks
            if (myTickets?.error != null)
            {
                throw new ValidationException(new ValidateMessage
                {
                    DisplayName = myTickets.error.message,
                    Property = myTickets.error.code
                });
            }
            #endregion

            // Also covers the unreachable-service case, in which myTickets itself is null.
            if (myTickets?.tickets == null)
            {
                return null;
            }

            // Each MyTicket becomes one Ticket that takes the ticket's own id plus the id and name
            // of its nested event; order and count are kept, so an empty array gives an empty list
            // rather than null.
            return myTickets?.tickets.Select(x => new Ticket
            {
                TicketId = x.id,
                EventId = x._event.id,
                EventName = x._event.name
            }).ToList();
        }

        #region Body
        /// <summary>
        ///     Sends the get request.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="methodUrl">The method URL.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="withoutOutput">if set to <c>true</c> [without output].</param>
        /// <returns></returns>
        protected async Task<T> SendGetRequest<T>(string methodUrl, string parameters, bool withoutOutput = false) where T : class
        {
            // The URL is looked up through a new factory on every call instead of being cached in
            // a field.
            string webServiceUrl = new FenrilorConfigurationFactory().EventiveWebService.URL;
            var restManager = new RestManager<T>(
                webServiceUrl,
                string.Empty);

            var checkState = new CheckStateManager();
            // The reachability check runs before anything is sent; when it fails, no request is
            // made and the caller receives null.
            if (await checkState.CanAccessWebService())
            {
                return await restManager.SendGetRequest(methodUrl, parameters, withoutOutput);
            }
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, "EventiveWebRepository - SendGetRequest returning null. Cannot access WS", "CheckStateManager.CanAccesWebService returned false", "SendGetRequest finished");
            return null;
        }

        /// <summary>
        ///     Sends the post request.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="methodUrl">The method URL.</param>
        /// <param name="data">The data.</param>
        /// <param name="withoutOutput">if set to <c>true</c> [without output].</param>
        /// <returns></returns>
        protected async Task<T> SendPostRequest<T>(string methodUrl, object data, bool withoutOutput = false) where T : class
        {
            string webServiceUrl = new FenrilorConfigurationFactory().EventiveWebService.URL;
            var restManager = new RestManager<T>(
                webServiceUrl,
                string.Empty);

            var checkState = new CheckStateManager();
            if (await checkState.CanAccessWebService())
            {
                return await restManager.SendPostRequest(methodUrl, data, withoutOutput);
            }
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                "EventiveWebRepository - SendGetRequest returning null. Cannot access WS",
                "CheckStateManager.CanAccesWebService returned false", "SendPostRequest finished");
            // For callers, this null looks the same as a service reply that carried no data.
            return null;
        }
        #endregion
    }
}
