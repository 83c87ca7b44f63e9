/*
 * Turns a parsed XML configuration into the runtime configuration model, then fills in
 * already-loaded lists of sections, categories, films, film packages and public events in place.
 * Colours are matched to sections by id and to categories by display name. A miss is logged and
 * given a placeholder colour. The film and package loaders resolve section and venue references
 * and link each screening back to its event. They set the in-program and bought flags from the
 * stored personal program, and can also check them against a ticket list fetched when the user is
 * logged in to ticketing. The last method copies each package's screenings onto the films it
 * contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Models.Graphic;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	internal static class LoadingDataTools
	{
		/// <summary>
		/// Scalar settings are copied one to one, and each *Minutes value becomes a TimeSpan, so 15
		/// gives a 15-minute timeout. Both colour dictionaries are built fresh here, and
		/// Dictionary.Add throws on a repeated section id or category name, so the XML must list
		/// each key once.
		/// </summary>
		public static Models.Configuration LoadConfiguration(XMLConfiguration configuration)
		{
			Models.Configuration result = new Models.Configuration();
			result.AccreditationBarCodeType = configuration.AccreditationBarCodeType;
			result.FestivalLink = configuration.FestivalLink;
			result.FestivalName = configuration.FestivalName;
			result.ForgottenPasswordLink = configuration.ForgottenPasswordLink;
			result.UrlVisitorPage = configuration.UrlVisitorPage;
			result.UrlAccreditationPage = configuration.UrlAccreditationPage;
			result.ContactOrganizer = configuration.ContactOrganizer;
			result.PrivateUpdateTimeout = TimeSpan.FromMinutes(configuration.PrivateUpdateTimeoutMinutes);
			result.PublicUpdateTimeout = TimeSpan.FromMinutes(configuration.PublicUpdateTimeoutMinutes);
			result.CustomPagesUpdateTimeout = TimeSpan.FromMinutes(configuration.CustomPagesUpdateTimeoutMinutes);
			result.NewsUpdateTimeout = TimeSpan.FromMinutes(configuration.NewsUpdateTimeoutMinutes);
			result.NewsCustomPagesUpdateTimeout = TimeSpan.FromMinutes(configuration.NewsCustomPagesUpdateTimeoutMinutes);
			result.SectionColors = new Dictionary<int, PortableColor>();
			result.CategoryColors = new Dictionary<string, PortableColor>();
			result.HomepageId = configuration.HomepageId;
			result.LoggedHomepageId = configuration.LoggedHomepageId;
			foreach (SectionItem sectionColor in configuration.SectionColors)
			{
				if (sectionColor.HexColor != null)
				{
					result.SectionColors.Add(sectionColor.SectionId, new PortableColor(sectionColor.HexColor));
				}
				else
				{
					// A missing hex colour is logged and replaced by a colour with zero alpha, so
					// every configured id still has an entry.
					ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, $"Section with ID = {sectionColor.SectionId} does not have the color set.", false);
					result.SectionColors.Add(sectionColor.SectionId, new PortableColor { Alpha = 0x00 });
				}
			}
			foreach (CategoryItem categoryColor in configuration.CategoryColors)
			{
				if (categoryColor.HexColor != null)
				{
					result.CategoryColors.Add(categoryColor.CategoryName, new PortableColor(categoryColor.HexColor));
				}
				else
				{
					ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, $"Category with name = {categoryColor.CategoryName} does not have the color set.", false);
					result.CategoryColors.Add(categoryColor.CategoryName, new PortableColor { Alpha = 0x00 });
				}
			}
			return result;
		}

		/// <summary>
		/// Sections are changed in place and the same list is returned. An id absent from the
		/// configuration is logged at info level and gets a placeholder colour instead of throwing.
		/// </summary>
		internal static List<Section> LoadSectionColors(Models.Configuration configuration, List<Section> sections)
		{
			foreach (Section section in sections)
			{
				if (configuration.SectionColors.ContainsKey(section.Id))
				{
					section.Color = configuration.SectionColors[section.Id];
				}
				else
				{
					ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, $"sectionId={section.Id}", string.Empty, "Section ID not found in XML - SectionColors");
					section.Color = new PortableColor("#00000000");
				}


			}
			return sections;
		}

		/// <summary>
		/// Lookup uses DisplayName against a dictionary built with the default string comparer, so
		/// the match is case-sensitive.
		/// </summary>
		internal static List<Category> LoadCategoryColors(Models.Configuration configuration, List<Category> filters)
		{
			foreach (Category filter in filters)
			{
				if (configuration.CategoryColors.ContainsKey(filter.DisplayName))
				{
					filter.Color = configuration.CategoryColors[filter.DisplayName];
				}
				else
				{
					ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, $"categoryName={filter.DisplayName}", string.Empty, "Category name not found in XML - CategoryColors");
					filter.Color = new PortableColor("#00000000");
				}


			}
			return filters;
		}

		/// <summary>
		/// The stored program is read once before the loop, and every screening of every film is
		/// matched against that snapshot.
		/// </summary>
		public static async Task<List<Film>> LoadFilmsInfo(List<Film> filmList, List<Section> sectionList,
			List<Venue> venueList)
		{
			MyProgramDatabase database = new MyProgramDatabase();
			await ErrorLog.Instance.AddRecord(ErrorTypes.InitData , "INIT DATA - MyProgramDatabase.GetMyProgram - begin", false);
			List<MyProgramItem> myProgram = await database.GetMyProgram();
			await ErrorLog.Instance.AddRecord(ErrorTypes.InitData , "INIT DATA - MyProgramDatabase.GetMyProgram - end", false);
			foreach (Film film in filmList)
			{
				List<Section> sections = new List<Section>();
				// Single throws when a section id has no match or more than one, so sectionList
				// must hold each referenced id exactly once.
				foreach (int sectionId in film.SectionIds)
				{
					sections.Add(
						sectionList.Single(
						x => (x.Id == sectionId)));
				}
				// Sections end up sorted by display name, whatever the order of SectionIds.
				film.Sections = sections.OrderBy(x => x.DisplayName).ToList();

				foreach (Screening screening in film.Screenings)
				{
					if (screening.VenueId != null)
					{
						// Only screenings with a venue id get a VenueModel, and Single throws if
						// that id is missing from venueList or appears twice.
						screening.VenueModel = venueList.Single(
							x => (x.Id == screening.VenueId.Value));
					}

					screening.Event = film;
					screening.EventType = EventType.Film;
					// An entry must match this screening, the film event type and this film's
					// SystemId. Entries with a null UserId count for every user. With nobody
					// logged in, CurrentUser?.Id is null, so only those null-user entries match.
					List<MyProgramItem> matchingItems = myProgram.Where(x => x.ScreeningId == screening.Id && x.EventType
						== EventType.Film && x.EventId == film.SystemId && (x.UserId ==
						UserManager.Instance.CurrentUser?.Id || x.UserId == null)).ToList();

					// The flag is reset before it is recomputed, so a true value left from an
					// earlier load on the same object does not carry over.
					screening.IsBought = false;

					if (matchingItems.Count > 0)
					{
						screening.IsInMyProgram = true;
						// One bought entry among the matches is enough to mark the screening
						// bought.
						foreach (MyProgramItem item in matchingItems)
						{
							if (item.IsBought)
							{
								screening.IsBought = true;
								break;
							}
						}
					}
					else
					{
						screening.IsInMyProgram = false;
					}

					// The ticket check runs only for a ticketing login and a screening with
					// non-empty TicketingData. Its trimmed value is compared with each ticket's
					// EventId using ordinal equality.
					if (UserManager.Instance.IsEventiveLoggedIn && !string.IsNullOrEmpty(screening.TicketingData))
					{
						EventiveManager manager = new EventiveManager();
						List<Ticket> tickets = await manager.GetTickets();
						// A null ticket list leaves the flags exactly as the local program set
						// them.
						if (tickets != null)
						{
							string eventId = screening.TicketingData.Trim();
							bool value = tickets.Exists(x => x.EventId.Equals(eventId));
							if (value)
							{
								screening.IsBought = true;
								// A ticket for a screening not yet in the program also stores it
								// there.
								if (!screening.IsInMyProgram)
								{
									ScreeningManager screeningManager = new ScreeningManager();
									await screeningManager.SaveMyProgramScreening(screening, true);
								}
							}
						}
					}
				}
			}
			return filmList;
		}

		/// <summary>
		/// Public events use the same bought and in-program logic as films, but against their own
		/// store. Entries are matched by event SystemId and user only, with no screening level.
		/// </summary>
		public static async Task<List<PublicEvent>> LoadPublicEventsInfo(List<PublicEvent> eventList,
			List<Venue> venueList, List<Category> categoryList)
		{
			MySchedulePublicEventDatabase database = new MySchedulePublicEventDatabase();
			await ErrorLog.Instance.AddRecord(ErrorTypes.InitData , "INIT DATA - MySchedulePublicEventDatabase.GetItems - begin", false);
			// The store query is enumerated inside Task.Run, so the read runs off the calling
			// thread.
			List<MySchedulePublicEvent> myProgram = await Task.Run(() => database.GetItems().ToList());
			await ErrorLog.Instance.AddRecord(ErrorTypes.InitData , "INIT DATA - MySchedulePublicEventDatabase.GetItems - end", false);
			foreach (PublicEvent publicEvent in eventList)
			{
				List<MySchedulePublicEvent> matchingItems = myProgram.Where(x => x.PublicEventId == publicEvent.SystemId
															 && (x.UserId == UserManager.Instance.CurrentUser?.Id ||
															 x.UserId == null)).ToList();
				// A category name with no matching display name gets a placeholder with a
				// transparent colour, so the OrderBy below sees no null entry.
				List<Category> tmpCategoryList = new List<Category>();
				foreach (string category in publicEvent.Categories)
				{
					// With a null or empty categoryList, every category name becomes a
					// placeholder. SingleOrDefault throws if two categories share a display name.
					if (categoryList?.Count > 0)
					{
						tmpCategoryList.Add(categoryList.SingleOrDefault(x => x.DisplayName == category)
							?? new Category { DisplayName = category, Color = new PortableColor("#00000000") });
					}
					else
					{
						tmpCategoryList.Add(new Category { DisplayName = category, Color = new PortableColor("#00000000") });
					}
				}

				publicEvent.CategoriesData = tmpCategoryList.OrderBy(y => y.DisplayName).ToList();
				publicEvent.IsBought = false;
				if (matchingItems.Count > 0)
				{
					publicEvent.IsInMyProgram = true;
					foreach (MySchedulePublicEvent item in matchingItems)
					{
						if (item.IsBought)
						{
							publicEvent.IsBought = true;
							break;
						}
					}
				}
				else
				{
					publicEvent.IsInMyProgram = false;
				}

				if (publicEvent.VenueId != null)
				{
					// Unlike the film loaders, a missing venue here leaves VenueModel null instead
					// of throwing.
					publicEvent.VenueModel = venueList.SingleOrDefault(x => x.Id == publicEvent.VenueId.Value);
				}
			}
			return eventList;
		}

		/// <summary>
		/// Mirrors LoadFilmsInfo, but program entries must carry EventType.FilmPackage and the
		/// package's SystemId.
		/// </summary>
		public static async Task<List<FilmPackage>> LoadFilmPackagesInfo(List<FilmPackage> packagesList,
			List<Section> sectionList, List<Venue> venueList)
		{
			MyProgramDatabase database = new MyProgramDatabase();
			await ErrorLog.Instance.AddRecord(ErrorTypes.InitData, "INIT DATA - database.GetMyProgram - begin", false);
			List<MyProgramItem> myProgram = await database.GetMyProgram();
			await ErrorLog.Instance.AddRecord(ErrorTypes.InitData, "INIT DATA - database.GetMyProgram - end", false);
			foreach (FilmPackage filmPackage in packagesList)
			{
				List<Section> sections = new List<Section>();
				foreach (int sectionId in filmPackage.SectionIds)
				{
					// As for films, each section id must appear exactly once in sectionList.
					sections.Add(
						sectionList.Single(
						x => (x.Id == sectionId)));
				}

				filmPackage.Sections = sections.OrderBy(x => x.DisplayName).ToList();

				foreach (Screening screening in filmPackage.Screenings)
				{
					if (screening.VenueId != null)
					{
						// Venue resolution throws on a missing or repeated venue id, as in
						// LoadFilmsInfo.
						screening.VenueModel = venueList.Single(
							x => (x.Id == screening.VenueId.Value));
					}

					screening.Event = filmPackage;
					screening.EventType = EventType.FilmPackage;
					List<MyProgramItem> matchingItems = myProgram.Where(x => x.ScreeningId == screening.Id && x.EventType
						== EventType.FilmPackage && x.EventId == filmPackage.SystemId && (x.UserId ==
						UserManager.Instance.CurrentUser?.Id || x.UserId == null)).ToList();
					screening.IsBought = false;

					if (matchingItems.Count > 0)
					{
						screening.IsInMyProgram = true;
						foreach (MyProgramItem item in matchingItems)
						{
							if (item.IsBought)
							{
								screening.IsBought = true;
								break;
							}
						}
					}
					else
					{
						screening.IsInMyProgram = false;
					}
					if (UserManager.Instance.IsEventiveLoggedIn && !string.IsNullOrEmpty(screening.TicketingData))
					{
						EventiveManager manager = new EventiveManager();
						List<Ticket> tickets = await manager.GetTickets();
						if (tickets != null)
						{
							string eventId = screening.TicketingData.Trim();
							bool value = tickets.Exists(x => x.EventId.Equals(eventId));
							if (value)
							{
								screening.IsBought = true;
								if (!screening.IsInMyProgram)
								{
									ScreeningManager screeningManager = new ScreeningManager();
									await screeningManager.SaveMyProgramScreening(screening, true);
								}
							}
						}
					}
				}
			}
			return packagesList;
		}

		/// <summary>
		/// Each film named in a package's FilmIds gets references to all of that package's
		/// screenings. Ids with no matching film are skipped.
		/// </summary>
		public static List<Film> LoadFilmPackageScreeningsToFilms(List<Film> filmList,
			List<FilmPackage> packagesList)
		{
			foreach (FilmPackage package in packagesList)
			{
				foreach (int filmId in package.FilmIds)
				{
					// SingleOrDefault throws if two films share a SystemId.
					Film film = filmList.SingleOrDefault(x => x.SystemId == filmId);
					if (film != null)
					{
						foreach (Screening screening in package.Screenings)
						{
							// FilmPackageScreenings is not cleared first, so a second call on the
							// same lists adds the same screenings again. A film in two packages
							// collects the screenings of both.
							film.FilmPackageScreenings.Add(screening);
						}
					}
				}
			}

			return filmList;
		}
	}
}
