/*
 * Returns the account's badge list from DataManager.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class BadgeManager : AbsManager
    {
        public async Task<List<Badge>> GetBadges()
        {
            try
            {
                // A null account gives null through the null-conditional, and a caught exception
                // also returns null, so callers must handle null.
                return (await DataManager.GetAccount())?.Badges;
            }
            catch (System.Exception e)
            {
                await HandleException(e);
                return null;
            }
        }
    }
}
