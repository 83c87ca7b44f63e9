/*
 * Returns the account's hotel stays, either all of them sorted by check-in or split at the current
 * time into upcoming and past.
 */
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	public class HotelStayManager : AbsManager
	{
		public async Task<List<HotelStay>> GetHotelStays(bool? upcoming = null)
		{
			try
			{
				var account = await DataManager.GetAccount();

				var hotelStays = account.HotelStays;

				if(!upcoming.HasValue)
				{
					return hotelStays.OrderBy(x => x.CheckIn).ToList();
				}

				if (upcoming.Value)
				{
					// The split uses check-in alone, so a stay that checked in an hour ago counts
					// as past even while it lasts. Past stays come latest first.
					return hotelStays.Where(x => x.CheckIn >= DateTime.Now).OrderBy(x => x.CheckIn).ToList();
				}
				else
				{
					return hotelStays.Where(x => x.CheckIn < DateTime.Now).OrderByDescending(x => x.CheckIn).ToList();
				}
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}
	}
}
