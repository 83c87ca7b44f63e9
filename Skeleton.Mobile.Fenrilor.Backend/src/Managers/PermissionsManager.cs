/*
 * Answers two feature checks, for travels and for transfers, from the Permissions object on the
 * account returned by DataManager.GetAccount. Both checks treat anything other than an explicit
 * true as denied.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using System;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class PermissionsManager : AbsManager
    {

        public async Task<bool> GetTravels()
        {
            try
            {
                var account = await DataManager.GetAccount();
                // A null Permissions object or a flag that is not true yields false, and so does
                // any exception once HandleException has run.
                return account.Permissions?.Travels == true;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return false;
            }
        }

        public async Task<bool> GetTransfers()
        {
            try
            {
                var account = await DataManager.GetAccount();
                return account.Permissions?.Transfers == true;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return false;
            }
        }

    }
}
