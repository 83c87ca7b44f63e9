using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	/// <summary>
	/// Manager for managing your events.
	/// </summary>
	public class EventManager : AbsManager
	{
		/// <summary>
		/// Gets the events from the current user.
		/// </summary>
		/// <param name="upcoming">If upcoming is <c>null</c> all events will be returned,
		/// secondly sorted by <c>Start</c>.
		/// If upcoming is <c>true</c> only events in the future will be returned.
		/// If upcoming is <c>false</c> only events in the past will be returned.</param>
		/// <returns>The my events.</returns>
		public async Task<List<MyEvent>> GetMyEvents(bool? upcoming = null)
		{
			try
			{
				var account = await DataManager.GetAccount();
				var data = account.MyEvents;
				// Upcoming and past are split at Start against local time, so an event that has
				// started counts as past; past events are sorted newest first.
				if (upcoming == null)
					return data.OrderBy(x => x.Start).ToList();
				else if ((bool)upcoming)
					return data.Where(x => x.Start >= DateTime.Now).OrderBy(x => x.Start).ToList();
				else
					return data.Where(x => x.Start < DateTime.Now).OrderByDescending(x => x.Start).ToList();
			}
			catch (Exception ex)
			{
				// Every method here reports the failure through HandleException and then returns a
				// fallback (null, false or an empty list) instead of rethrowing.
				await HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Gets the events from the current user: upcoming ones if <c>upcoming</c> is <c>true</c>,
		/// past ones otherwise.
		/// </summary>
		public async Task<List<MyEvent>> GetEvents(bool upcoming)
		{
			return await GetMyEvents(upcoming);
		}

		/// <summary>
		/// Categories of the public events, each with the number of events having it, sorted by name.
		/// </summary>
		public async Task<List<PublicEventCategory>> GetPublicEventCategories()
		{
			try
			{
				var data = (await DataManager.GetData()).PublicEvents;
				return FilmManager.CountItems(data, x => x.Categories)
					.Select(x => new PublicEventCategory { DisplayName = x.Key, ItemCount = x.Value }).ToList();
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return null;
			}
		}

		public async Task<List<PublicEventType>> GetPublicEventTypes()
		{
			try
			{
				var data = (await DataManager.GetData()).PublicEvents;
				return FilmManager.CountItems(data, x => x.Types)
					.Select(x => new PublicEventType { DisplayName = x.Key, ItemCount = x.Value }).ToList();
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return null;
			}
		}

		public async Task<List<PublicEventTag>> GetPublicEventTags()
		{
			try
			{
				var data = (await DataManager.GetData()).PublicEvents;
				return FilmManager.CountItems(data, x => x.Tags)
					.Select(x => new PublicEventTag { DisplayName = x.Key, ItemCount = x.Value }).ToList();
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return null;
			}
		}

		public async Task<List<VenueFilterItem>> GetPublicEventVenues()
		{
			try
			{
				var data = (await DataManager.GetData()).PublicEvents;
				return FilmManager.CountItems(data, x => new[] { x.VenueModel?.DisplayName })
					.Select(x => new VenueFilterItem { DisplayName = x.Key, ItemCount = x.Value }).ToList();
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Gets the public events.
		/// </summary>
		/// <param name="upcoming">If upcoming is <c>null</c> all events will be returned,
		/// secondly sorted by <c>Start</c>.
		/// If upcoming is <c>true</c> only events in the future will be returned.
		/// If upcoming is <c>false</c> only events in the past will be returned.</param>
		/// <returns>The public events.</returns>
		public async Task<List<PublicEvent>> GetPublicEvents(bool? upcoming = null)
		{
			try
			{
				var data = (await DataManager.GetData()).PublicEvents;

				// Missing public data yields an empty list, while a thrown exception yields null,
				// so callers must handle both.
				if (data != null)
				{
					if (upcoming == null)
						return data.OrderBy(x => x.Start).ToList();
					else if ((bool)upcoming)
						return data.Where(x => x.Start >= DateTime.Now).OrderBy(x => x.Start).ToList();
					else
						return data.Where(x => x.Start < DateTime.Now).OrderByDescending(x => x.Start).ToList();
				}
				return new List<PublicEvent>();
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return null;
			}
		}

        /// <summary>
        /// Gets the favorite public events.
        /// </summary>
        /// <param name="upcoming">If upcoming is <c>null</c> all events will be returned.
        /// If upcoming is <c>true</c> only events in the future will be returned.
        /// If upcoming is <c>false</c> only events in the past will be returned.</param>
        /// <returns>The favorite public events.</returns>
        public async Task<List<PublicEvent>> GetFavoritePublicEvents(bool? upcoming = null)
        {
            try
            {
                var manager = new FavoriteItemManager();

                var data = await manager.GetFavoritePublicEvents();

                // With upcoming null the list comes back in the order the favourite manager gives,
                // without sorting by Start.
                if (upcoming == null)
                    return data;
                else if ((bool)upcoming)
                    return data.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).ToList();
                else
                    return data.Where(x => x.Start.AddMinutes(x.DurationMinutes) < DateTime.Now).OrderByDescending(x => x.Start).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

		/// <summary>
		/// Gets the public events in a venue.
		/// </summary>
		/// <param name="venueId">Venue identifier.</param>
		/// <param name="upcoming">If upcoming is <c>null</c> all events will be returned,
		/// secondly sorted by <c>Start</c>.
		/// If upcoming is <c>true</c> only events in the future will be returned.
		/// If upcoming is <c>false</c> only events in the past will be returned.</param>
		/// <returns>The public events in venue.</returns>
		public async Task<List<PublicEvent>> GetPublicEventsInVenue(int venueId, bool? upcoming = null)
		{
			try
			{
				// All public events are fetched unfiltered and the upcoming filter is applied
				// afterwards by end time, not by the start-time filter of GetPublicEvents.
				var publicEvents = (await GetPublicEvents()).Where(x => x.VenueId == venueId).ToList();
				if (upcoming == null)
					return publicEvents.OrderBy(x => x.Start).ToList();
				else if ((bool)upcoming)
					return publicEvents.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).ToList();
				else
                    return publicEvents.Where(x => x.Start.AddMinutes(x.DurationMinutes) < DateTime.Now).OrderByDescending(x => x.Start).ToList();
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Saves the public event to my schedule.
		/// </summary>
		/// <param name="publicEvent">Public event.</param>
		/// <param name="isBought">If user can approach eg. ticket is bought.</param>
		/// <returns><c>true</c>, if my schedule public event was saved, <c>false</c> otherwise.</returns>
		public async Task<bool> SaveMySchedulePublicEvent(PublicEvent publicEvent, bool isBought = false)
		{
			var database = new MySchedulePublicEventDatabase();
			try
			{
				var newMyScheduleEvent = new MySchedulePublicEvent
				{
					PublicEventId = publicEvent.SystemId,
					IsBought = isBought,
					UserId = UserManager.Instance.CurrentUser?.Id
				};
				// The insert runs on a worker thread so the SQLite call does not block the caller;
				// the in-memory flags are set only after it returns, so a failed insert leaves the
				// event's flags unchanged.
				await Task.Run(() => { database.InsertItem(newMyScheduleEvent, true); });
				publicEvent.IsInMyProgram = true;
				publicEvent.IsBought = isBought;
				return true;
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return false;
			}
		}

		/// <summary>
		/// Removes the public event from my schedule.
		/// </summary>
		/// <param name="publicEvent">Public event.</param>
		/// <returns><c>true</c>, if my schedule public event was removed, <c>false</c> otherwise.</returns>
		public async Task<bool> RemoveMySchedulePublicEvent(PublicEvent publicEvent)
		{
			var database = new MySchedulePublicEventDatabase();
			var CurrentUserId = UserManager.Instance.CurrentUser?.Id;
			// Rows with no UserId are matched too, so entries saved while nobody was signed in are
			// removed for any user; with no current user only those rows match.
			var items = await Task.Run(() =>
			{
				if (CurrentUserId != null)
					return database.GetItems().Where(x => x.PublicEventId == publicEvent.SystemId && (x.UserId == CurrentUserId || x.UserId == null)).ToList();
				else
					return database.GetItems().Where(x => x.PublicEventId == publicEvent.SystemId && x.UserId == null).ToList();
			});
			try
			{
				foreach (var itemToDelete in items)
				{
					await Task.Run(() => database.DeleteItem(itemToDelete.MySchedulePublicEventId));
					// The flags are reset inside the loop, so when no row matches, the event's
					// IsInMyProgram and IsBought keep their values while the method still returns
					// true.
					publicEvent.IsInMyProgram = false;
					publicEvent.IsBought = false;
				}
				return true;
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return false;
			}
		}

		/// <summary>
		/// Removes the IsBought property on all entries of this publicEvent.
		/// </summary>
		/// <param name="publicEvent">Public event.</param>
		/// <returns><c>true</c>, if IsBought was removed from all my schedule entries, <c>false</c> otherwise.</returns>
		public async Task<bool> RemoveIsBoughtFromPublicEvent(PublicEvent publicEvent)
		{
			var database = new MySchedulePublicEventDatabase();
			var CurrentUserId = UserManager.Instance.CurrentUser?.Id;
			// Same matching as the removal: rows of the current user plus rows saved without a
			// user.
			var items = await Task.Run(() =>
			{
				if (CurrentUserId != null)
					return database.GetItems().Where(x => x.PublicEventId == publicEvent.SystemId && (x.UserId == CurrentUserId || x.UserId == null)).ToList();
				else
					return database.GetItems().Where(x => x.PublicEventId == publicEvent.SystemId && x.UserId == null).ToList();
			});
			try
			{
				foreach (var item in items)
				{
					item.IsBought = false;
					await Task.Run(() => { database.UpdateItem(item); });
				}
				// The event's flag is cleared even when no row matched, while the stored rows keep
				// IsInMyProgram untouched.
				publicEvent.IsBought = false;
				return true;
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return false;
			}
		}

		/// <summary>
		/// Gets the public events which are in my scheduler.
		/// </summary>
		/// <param name="upcoming">If upcoming is <c>null</c> all events will be returned,
		/// secondly sorted by <c>Start</c>.
		/// If upcoming is <c>true</c> only events in the future will be returned.
		/// If upcoming is <c>false</c> only events in the past will be returned.</param>
		/// <param name="venueId">Venue identifier.</param>
		/// <returns>The my schedule public events.</returns>
		public async Task<List<PublicEvent>> GetMySchedulePublicEvents(bool? upcoming = null, int? venueId = null)
		{
			try
			{
				// IsInMyProgram is read from the loaded public events, so this list reflects the
				// flags as they were set when the data was built or changed by the save and remove
				// methods.
				var data = (await GetPublicEvents(upcoming)).Where(x => x.IsInMyProgram).ToList();
				if (venueId != null)
					data = data.Where(y => y.VenueId == venueId).ToList();
				return data;
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Determines if a venue has my public events.
		/// </summary>
		/// <returns><c>true</c> if this venue has my public events, <c>false</c> otherwise.</returns>
		/// <param name="id">Unique ID of the venue.</param>
		public async Task<bool> HasVenueMyPublicEvents(int id)
		{
			try
			{
				// An exception inside the delegate surfaces through the awaited task and is caught
				// below; a null list from GetMySchedulePublicEvents would throw here and also end
				// in false.
				return await Task.Run(async delegate
				{
					var events = await GetMySchedulePublicEvents(true);
					return events.Any(x => x.IsInMyProgram && x.VenueId == id);
				});
			}
			catch (Exception ex)
			{
				await HandleException(ex, true);
				return false;
			}
		}
	}
}
