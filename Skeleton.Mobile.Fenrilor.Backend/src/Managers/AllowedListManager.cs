/*
 * Reads menu item lists through DataManager, public ones from the shared data and private ones
 * from the account. Any exception goes to HandleException and yields an empty list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class AllowedListManager : AbsManager
    {
        public async Task<List<MenuItemData>> PublicTypes()
        {
            try
            {
                return (await DataManager.GetData()).MenuItems;
            }
            catch (System.Exception e)
            {
                await HandleException(e);
                return new List<MenuItemData>();
            }
        }

        public async Task<List<MenuItemData>> PrivateTypes()
        {
            try
            {
                // A null account makes this line throw, which lands in the catch and returns an
                // empty list.
                return (await DataManager.GetAccount()).MenuItems;

            }
            catch (System.Exception e)
            {
                await HandleException(e);
                return new List<MenuItemData>();
            }
        }
    }
}
