/*
 * Serves film packages from the data returned by DataManager.GetData, resolves a package's FilmIds
 * into Film objects, and implements IFenrilorItemManager for lookups by id or by screening.
 * Failures are passed to HandleException and give null.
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
	public class FilmPackageManager : AbsManager, IFenrilorItemManager
	{
		#region Methods

		public async Task<List<FilmPackage>> GetFilmPacakges()
		{
			try
			{
				var data = await DataManager.GetData();
				return data.FilmPackages;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		public async Task<FilmPackage> GetFilmPackageDetail(int id)
		{
			try
			{
				var data = await DataManager.GetData();
				var item = data.FilmPackages.FirstOrDefault(x => x.SystemId == id);
				return item;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		public async Task<List<Film>> GetFilmPackageFilms(FilmPackage package)
		{
			try
			{
				var data = await DataManager.GetData();

				var filmList = new List<Film>();

				// The result keeps the order of package.FilmIds, and a repeated id adds the same
				// film twice.
				foreach (var filmId in package.FilmIds)
				{
					// First throws when an id matches no film, so one unknown id makes the whole
					// call return null rather than a partial list.
					var film = data.Films.First(x => x.SystemId == filmId);
					filmList.Add(film);
				}

				return filmList;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}

		#endregion

		#region Implementation of IFenrilorItemManager
		public async Task<FenrilorItem> GetFenrilorItemDetail(int id)
		{
			return await this.GetFilmPackageDetail(id);
		}

		public async Task<FenrilorItem> GetFenrilorItemByScreeening(int screeningId)
		{
			try
			{
				var data = await DataManager.GetData();

				// SingleOrDefault throws when more than one package contains the screening id,
				// which the catch turns into null.
				return data.FilmPackages.Where(film => film.Screenings.Count(screening => screening.Id == screeningId) > 0).SingleOrDefault();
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
