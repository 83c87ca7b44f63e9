/*
 * Serves categories from DataManager's shared data. Failures go to HandleException and return an
 * empty list or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class CategoryManager : AbsManager
    {
        public async Task<List<Category>> GetCategories()
        {
            try
            {
                // Sorted alphabetically by DisplayName so callers get a stable display order.
                return
                    (await DataManager.GetData()).Categories
                        .OrderBy(x => x.DisplayName).ToList();
            }
            catch (System.Exception e)
            {
                await HandleException(e);
                return new List<Category>();
            }
        }

        public async Task<Category> GetCategory(string name)
        {
            try
            {
                // Single throws when zero or several categories share this display name. The catch
                // turns both cases, and a null data result, into null.
                return
                    (await DataManager.GetData()).Categories
                        .Single(x => x.DisplayName == name);
            }
            catch (System.Exception e)
            {
                await HandleException(e);
                return null;
            }

        }
    }
}
