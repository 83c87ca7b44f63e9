/*
 * Sends a message from one user to a recipient through the web service's wih method as a single
 * GET request, and reports success only when the service answers with the exact text OK. The
 * festival key, a key from Device.Instance.Authentication.GetKey and the language code travel in
 * the query beside the sender login, subject and body. The request goes through SendGetRequest
 * from AbsCheckingWebRepository.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Abstract;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService
{
    /// <summary>
    /// Message WS
    /// </summary>
    /// <seealso cref="Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Abstract.AbsCheckingWebRepository" />
    internal class MessageWebRepository : AbsCheckingWebRepository
    {
        #region Body Messages

        /// <summary>
        /// Sends the new message.
        /// </summary>
        /// <param name="senderLogin">The sender login.</param>
        /// <param name="recipientId">The recipient identifier.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public async Task<bool> SendNewMessage(string senderLogin, int recipientId, string subject, string body, Language language)
        {
            string festivalKey = BackendConfigurationFactory.FestivalKey;
            string skeletonWebserviceUrl = new FenrilorConfigurationFactory().AppWebServiceConfiguration.SelectedWebService.URL;

            string key = Device.Instance.Authentication.GetKey("wih");
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, "MessageWebRepository.SendNewMessage started", false);
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                "methodUrl: NewMessage; MessageWebRepository.SendNewMessage - SendGetRequest",
                false);
            // Login, subject and body are escaped with Uri.EscapeDataString, and null becomes
            // empty text; for example, a subject of Hi there is sent as Hi%20there. The key, the
            // recipient id and the language code are inserted as they are.
            string output = await SendGetRequest<string>("wih",
                                                         $"?Key={festivalKey}&Login_Sender={Uri.EscapeDataString(senderLogin ?? string.Empty)}&ID_Recipient={recipientId}&Subject={Uri.EscapeDataString(subject ?? string.Empty)}&Body={Uri.EscapeDataString(body ?? string.Empty)}&Hash={key}&Lang={language.Code}");
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, "output: " + output, string.Empty, "MessageWebRepository.SendNewMessage finished");
            // Success requires an exact, case-sensitive match, so ok, OK with trailing space,
            // empty text and null all return false.
            if (!String.IsNullOrEmpty(output) &&
                String.CompareOrdinal(output, "OK") == 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
