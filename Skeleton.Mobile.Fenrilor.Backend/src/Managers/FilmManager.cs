/*
 * Serves films and summaries of them from the data returned by DataManager.GetData, and implements
 * IFenrilorItemManager so a film can be looked up by id or by one of its screenings. The genre,
 * country and venue lists all go through CountItems, which turns per-film string values into
 * sorted name and count pairs. Failures are passed to HandleException and give null.
 */
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Fenrilor.Backend.Managers.Interfaces;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	public class FilmManager : AbsManager, IFenrilorItemManager
	{
		#region Methods

		public async Task<List<Film>> GetFilms()
		{
			try
			{
				var data = await DataManager.GetData();
				return data.Films;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		public async Task<Film> GetFilmDetail(int id)
		{
			try
			{
				var data = await DataManager.GetData();
				// Returns null when no film has the id.
				var item = data.Films.FirstOrDefault(x => x.SystemId == id);
				return item;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Genres of the films, each with the number of films having it, sorted by name.
		/// </summary>
		public async Task<List<Genre>> GetFilmGenres()
		{
			try
			{
				var data = await DataManager.GetData();
				return CountItems(data.Films, film => film.Genres)
					.Select(x => new Genre { DisplayName = x.Key, ItemCount = x.Value }).ToList();
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		public async Task<List<Country>> GetFilmCountries()
		{
			try
			{
				var data = await DataManager.GetData();
				return CountItems(data.Films, film => film.Countries)
					.Select(x => new Country { DisplayName = x.Key, ItemCount = x.Value }).ToList();
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Venues of the films' screenings, each with the number of films screened there.
		/// </summary>
		public async Task<List<VenueFilterItem>> GetFilmVenues()
		{
			try
			{
				var data = await DataManager.GetData();
				// A screening without a venue model yields a null name, which CountItems drops.
				return CountItems(data.Films, film => film.Screenings.Select(x => x.VenueModel?.DisplayName))
					.Select(x => new VenueFilterItem { DisplayName = x.Key, ItemCount = x.Value }).ToList();
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		/// <summary>
		/// Counts each value once per item, leaving out empty values; sorted by value.
		/// </summary>
		internal static IEnumerable<KeyValuePair<string, int>> CountItems<T>(List<T> items, Func<T, IEnumerable<string>> values)
		{
			// Distinct runs per item before grouping, so films with genres [Drama, Drama, Comedy]
			// and [Drama, ""] give Comedy 1 and Drama 2. A null sequence from values counts as
			// empty.
			return items.SelectMany(item => (values(item) ?? Enumerable.Empty<string>()).Where(x => !string.IsNullOrEmpty(x)).Distinct())
				.GroupBy(x => x)
				.OrderBy(x => x.Key)
				.Select(x => new KeyValuePair<string, int>(x.Key, x.Count()));
		}
		#endregion

		#region Implementation of IFenrilorItemManager
		public async Task<FenrilorItem> GetFenrilorItemDetail(int id)
		{
			return await this.GetFilmDetail(id);
		}

		public async Task<FenrilorItem> GetFenrilorItemByScreeening(int screeningId)
		{
			try
			{
				var data = await DataManager.GetData();

				// SingleOrDefault throws if two films share the screening id; the catch below then
				// turns that into null, the same result as when no film has it.
				return data.Films.Where(film => film.Screenings.Count(screening => screening.Id == screeningId) > 0).SingleOrDefault();
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}
		#endregion
	}
}
