/*
 * Reads festival sections from the schedule that DataManager.GetData returns, either as a list
 * sorted by name or as a single section looked up by id. Errors go to HandleException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Error;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class SectionManager : AbsManager
    {

        public async Task<List<Section>> GetSections()
        {
            try
            {
                return (await DataManager.GetData()).Sections.OrderBy(x=>x.DisplayName).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                // On failure callers get an empty list rather than null.
                return new List<Section>();
            }
        }

        public async Task<Section> GetSection(int id)
        {
            try
            {
                // Single throws when no section or more than one has this id; the exception is
                // caught and null is returned.
                return (await DataManager.GetData()).Sections.Single(x => x.Id == id);
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }
    }
}
