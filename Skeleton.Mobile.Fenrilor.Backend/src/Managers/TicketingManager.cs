/*
 * Looks up a ticketing type by ID in the data set loaded from DataManager, returning null on
 * failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class TicketingManager : AbsManager
    {
        public async Task<ITicketingType> GetTicketingType(int id)
        {
			try
			{
				var data = await DataManager.GetData();
				// Gives null when no entry matches; a duplicate ID throws, and the catch then
				// returns null.
				return data.Ticketings.SingleOrDefault(a => a.ID == id);
			}
			catch (Exception error)
			{
				await HandleException(error, true);
				return null;
			}
		}
	}
}
