/*
 * Reads venues from the data that DataManager provides, either one venue by id or a list of
 * venues. Both methods send any exception to HandleException and then return null, so callers must
 * handle a null result.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class VenueManager : AbsManager
    {
        public async Task<Venue> GetVenue(int id)
        {
            try
            {
                var data = await DataManager.GetData();
                // Single throws if no venue, or more than one venue, has this id; the catch below
                // then turns that into null.
                return data.Venues.Single(x => x.Id == id);
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        public async Task<List<Venue>> GetVenues(bool withGps)
        {
            try
            {
                // Loading and filtering run inside Task.Run, off the calling thread.
                return await Task.Run(async () =>
                {
                    var data = await DataManager.GetData();

                    var output = data.Venues;
                    // With withGps, only venues that have a Location are kept, in their original
                    // order; otherwise all venues are returned sorted by Order.
                    if (withGps)
                        return output.Where(x => x.Location != null).ToList();

                    return output.OrderBy(x => x.Order).ToList();
                });
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }
    }
}
