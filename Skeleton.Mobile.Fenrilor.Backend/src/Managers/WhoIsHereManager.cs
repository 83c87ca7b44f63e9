/*
 * Serves the signed-in account's who-is-here list and sends a message to one of those people. Both
 * methods read the account from DataManager. Failures go to HandleException, after which the list
 * method returns null and the send method returns false.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
   public class WhoIsHereManager : AbsManager
    {
        public async Task<List<PersonHere>> GetPeopleHere()
        {
            try
            {
                var data = await DataManager.GetAccount();
                // The people are sorted by Name on each call.
                return data.WhoIsHere.OrderBy(x => x.Name).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        public async Task<bool> SendNewMessage(int recipientId, string subject, string messageBody)
        {
            try
            {
                var repository = new MessageWebRepository();

                var account = await DataManager.GetAccount();

                // The sender is identified by the account's Login, and the language saved in
                // settings is sent along with the message.
                return await repository.SendNewMessage(account.Login, recipientId, subject, messageBody, SettingsManager.Instance.LoadLanguage());
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return false;
            }
        }
    }
}
