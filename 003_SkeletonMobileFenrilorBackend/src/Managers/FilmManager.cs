using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Fenrilor.Backend.Managers.Interfaces;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	/// <summary>
	/// Reads films from the shared data, so every call goes through DataManager.GetData.
	/// </summary>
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
				// Null when no film has this SystemId.
				var item = data.Films.FirstOrDefault(x => x.SystemId == id);
				return item;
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
			return await this.GetFilmDetail(id);
		}

		public async Task<FenrilorItem> GetFenrilorItemByScreeening(int screeningId)
		{
			try
			{
				var data = await DataManager.GetData();

				// SingleOrDefault throws if two films share this screening id; that exception is
				// handled below and turns into null.
				var item = data.Films.Where(film => film.Screenings.Count(screening => screening.Id == screeningId) > 0).SingleOrDefault();

				return item;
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
