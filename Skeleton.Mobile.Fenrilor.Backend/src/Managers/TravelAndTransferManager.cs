/*
 * Reads the current account's transfers and travels from DataManager and returns them filtered and
 * sorted by time, or looks up one travel by ID. A null upcoming flag returns everything oldest
 * first; true keeps items not yet finished or departed, oldest first; false keeps past items,
 * newest first. Any exception goes to HandleException and the caller receives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class TravelAndTransferManager : AbsManager
    {
        public async Task<List<Transfer>> GetTransfers(bool? upcoming = null)
        {
			try
			{
                var account = await DataManager.GetAccount();
                var transfers = account.Transfers;

                if (upcoming == null) 
                    return transfers.OrderBy(x => x.DateTime).ToList();

                // A transfer stays upcoming until DateTime plus Duration minutes has passed: one
                // that started 30 minutes ago with Duration 60 still appears here.
                if (upcoming.Value) 
                    return transfers.Where(x => x.DateTime.AddMinutes(x.Duration) >= DateTime.Now).OrderBy(x => x.DateTime).ToList();
                else
                    return transfers.Where(x => x.DateTime.AddMinutes(x.Duration) < DateTime.Now).OrderByDescending(x => x.DateTime).ToList();
            }
            catch (Exception error)
			{
				await HandleException(error, true);
				return null;
			}
		}

		public async Task<List<Travel>> GetTravels(bool? upcoming = null)
		{
			try
			{
				var account = await DataManager.GetAccount();
				var travels = account.Travels;

                if (upcoming == null)
                    return travels.OrderBy(x => x.Outbound.DepartureTime).ToList();

				// Only the outbound departure time is compared, with no duration added, unlike
				// transfers.
				if (upcoming.Value)
                    return travels.Where(x => x.Outbound.DepartureTime >= DateTime.Now).OrderBy(x => x.Outbound.DepartureTime).ToList();
                else
                    return travels.Where(x => x.Outbound.DepartureTime < DateTime.Now).OrderByDescending(x => x.Outbound.DepartureTime).ToList();
            }
			catch (Exception error)
			{
				await HandleException(error, true);
				return null;
			}
		}

        public async Task<Travel> GetTravel(int travelId)
        {
            try
            {
                var account = await DataManager.GetAccount();
                // Duplicate IDs return the first match, and no match returns null.
                return account.Travels.Where(x => x.Id == travelId).FirstOrDefault();
            }
            catch (Exception error)
            {
                await HandleException(error, true);
                return null;
            }
        }
	}
}
