/*
 * Keeps the user's favorites as FavoriteItem rows in a local database, each row marking one film,
 * film package or public event by setting just the matching id column. CheckFavoriteItem and
 * RemoveFavoriteItem find a row through the predicate built by GetSelectAction, while
 * AddFavoriteItem writes a new one. The GetFavorite* methods read all rows and keep the items of
 * the loaded data whose SystemId appears in them, and GetFavoriteScreenings builds on the film and
 * package lists. Each method opens its own FavoriteItemDatabase, so calls share no state, and
 * failures inside the try blocks go to HandleException and yield false or null.
 */
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	public class FavoriteItemManager : AbsManager
	{
		public async Task<bool> CheckFavoriteItem(int id, EventType type)
		{
			try
			{
				// An unsupported type throws here and is caught below, so the check then reports
				// false.
				var selectAction = this.GetSelectAction(id, type);

				var database = new FavoriteItemDatabase();
				var item = await Task.Run(() => database.GetItems().FirstOrDefault(selectAction));

				return item != null;

			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return false;
			}
		}

		public async Task<List<Film>> GetFavoriteFilms()
		{
			try
			{
				var database = new FavoriteItemDatabase();
				var favoriteItems = database.GetItems();
				var data = await DataManager.GetData();

				var filteredList = new List<Film>();

				// The result follows the order of data.Films, not the order in which favorites
				// were added, and each film is checked against every favorite row.
				foreach (var film in data.Films)
				{
					if (favoriteItems.FirstOrDefault(item => item.FilmId == film.SystemId) != null)
					{
						filteredList.Add(film);
					}
				}

				return filteredList;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		public async Task<List<FilmPackage>> GetFavoriteFilmPackages()
		{
			try
			{
				var database = new FavoriteItemDatabase();
				var favoriteItems = database.GetItems();
				var data = await DataManager.GetData();

				var filteredList = new List<FilmPackage>();

				foreach (var filmPackage in data.FilmPackages)
				{
					if (favoriteItems.FirstOrDefault(item => item.FilmPackageId == filmPackage.SystemId) != null)
					{
						filteredList.Add(filmPackage);
					}
				}

				return filteredList;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		public async Task<List<PublicEvent>> GetFavoritePublicEvents()
		{
			try
			{
				var database = new FavoriteItemDatabase();
				var favoriteItems = database.GetItems();
				var data = await DataManager.GetData();

				var filteredList = new List<PublicEvent>();

				foreach (var publicEvent in data.PublicEvents)
				{
					if (favoriteItems.FirstOrDefault(item => item.PublicEventId == publicEvent.SystemId) != null)
					{
						filteredList.Add(publicEvent);
					}
				}

				return filteredList;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		public async Task<bool> AddFavoriteItem(int id, EventType type)
		{
			// Exactly one id is set for a film, package or public event; for any other type all
			// three stay null.
			var item = new FavoriteItem()
			{
				FilmId = type == EventType.Film ? (int?)id : null,
				FilmPackageId = type == EventType.FilmPackage ? (int?)id : null,
				PublicEventId = type == EventType.PublicEvent ? (int?)id : null
			};

			var database = new FavoriteItemDatabase();

			try
			{
				await Task.Run(() => database.InsertItem(item, true));
				return true;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return false;
			}

		}

		public async Task<bool> RemoveFavoriteItem(int id, EventType type)
		{
			// Unlike in CheckFavoriteItem, this lookup and GetSelectAction run before the try, so
			// an unsupported type or a failing read reaches the caller instead of HandleException.
			var selectAction = this.GetSelectAction(id, type);

			var database = new FavoriteItemDatabase();
			var itemToDelete = database.GetItems().FirstOrDefault(selectAction);

			try
			{
				await Task.Run(() => database.DeleteItem(itemToDelete));
				return true;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return false;
			}
		}

		public async Task<List<Screening>> GetFavoriteScreenings(bool? upcoming = null)
		{
			try
			{
				var films = await GetFavoriteFilms();
				var fillPackages = await GetFavoriteFilmPackages();

				var screenings = new List<Screening>();
				foreach (var film in films)
				{
					screenings.AddRange(film.Screenings);
				}

				foreach (var filmPackage in fillPackages)
				{
					screenings.AddRange(filmPackage.Screenings);
				}

				// Null returns every screening unsorted, film screenings first and then package
				// screenings.
				if(!upcoming.HasValue)
				{
					return screenings;
				}

				if (upcoming.Value)
				{
					// A screening stays upcoming until it ends: one starting at 20:00 with
					// DurationMinutes 90 is still kept at 21:00, since it ends at 21:30. Upcoming
					// screenings run soonest first; past ones below run latest first.
					return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).ToList();
				}
				else
				{
					return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) < DateTime.Now).OrderByDescending(x => x.Start).ToList();
				}
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Returns a predicate matching rows whose id column for the given type equals id; any type
		/// other than the three handled throws NotImplementedException.
		/// </summary>
		private System.Linq.Expressions.Expression<Func<FavoriteItem, bool>> GetSelectAction (int id, EventType type)
		{
			System.Linq.Expressions.Expression<Func<FavoriteItem, bool>> selectAction = null;

			if (type == EventType.Film)
			{
				selectAction = item => item.FilmId == id;
			}
			else if (type == EventType.FilmPackage)
			{
				selectAction = item => item.FilmPackageId == id;
			}
			else if (type == EventType.PublicEvent)
			{
				selectAction = (item) => item.PublicEventId == id;
			}
			else
			{
				throw new NotImplementedException($"Type {type} is not supported by FavoriteItemTable");
			}

			return selectAction;
		}
	}
}
