/*
 * Builds lists of screenings from the schedule that DataManager.GetData returns and from the
 * user's favorite films and packages. It also records the user's program choices in a local
 * MyProgramDatabase. The list methods share one time rule: a screening counts as upcoming while
 * its start plus DurationMinutes is not before DateTime.Now. Upcoming lists are sorted by start
 * ascending and past lists descending. The save and remove methods write database rows keyed by
 * screening id and current user id, then set IsInMyProgram and IsBought on the passed Screening so
 * the in-memory object matches. Failures go to HandleException and become null or false rather
 * than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Error;
using Xamarin.Essentials;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class ScreeningManager : AbsManager
    {
        /// <summary>
        /// Collects the screenings of every film and then of every film package. With upcoming null
        /// the list keeps that collection order, unsorted. For example, a screening starting at
        /// 20:00 with DurationMinutes 90 stays upcoming until 21:30, so one already under way is
        /// still listed as upcoming.
        /// </summary>
        public async Task<List<Screening>> GetScreenings(bool? upcoming = null)
        {
            try
            {
                Models.Schedule data = await DataManager.GetData();

                List<Screening> screenings = new List<Screening>();

                foreach (Film film in data.Films)
                {
                    screenings.AddRange(film.Screenings);
                }

                foreach (FilmPackage package in data.FilmPackages)
                {
                    screenings.AddRange(package.Screenings);
                }

                if (upcoming == null)
                {
                    return screenings;
                }

                if (upcoming.Value)
                {
                    return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).ToList();
                }

                return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) < DateTime.Now).OrderByDescending(x => x.Start).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                // Callers get null here, not an empty list, so they must check before iterating.
                return null;
            }
        }

        /// <summary>
        /// Uses the same upcoming rule and ordering as GetScreenings, but its sources are the
        /// favorite films and packages from a new FavoriteItemManager rather than the whole
        /// schedule.
        /// </summary>
        public async Task<List<Screening>> GetFavoriteScreenings(bool? upcoming = null)
        {
            try
            {
                FavoriteItemManager favoriteItemManager = new FavoriteItemManager();
                List<Film> favoriteFilms = await favoriteItemManager.GetFavoriteFilms();
                List<FilmPackage> favoriteFilmPackages = await favoriteItemManager.GetFavoriteFilmPackages();

                List<Screening> screenings = new List<Screening>();

                foreach (Film film in favoriteFilms)
                {
                    screenings.AddRange(film.Screenings);
                }

                foreach (FilmPackage package in favoriteFilmPackages)
                {
                    screenings.AddRange(package.Screenings);
                }

                if (upcoming == null)
                {
                    return screenings;
                }

                if (upcoming.Value)
                {
                    return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).ToList();
                }

                return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) < DateTime.Now).OrderByDescending(x => x.Start).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        /// <summary>
        /// The new row holds the screening id, the event's SystemId, the event type, the bought
        /// flag and the current user id, which is null when no user is signed in. A null screening
        /// or Event throws inside the try, so the method returns false.
        /// </summary>
        public async Task<bool> SaveMyProgramScreening(Screening screening, bool isBought = false)
        {
            MyProgramDatabase database = new MyProgramDatabase();
            try
            {
                MyProgramItem newMyProgramItem = new MyProgramItem
                {
                    ScreeningId = screening.Id,
                    EventId = screening.Event.SystemId,
                    EventType = screening.EventType,
                    IsBought = isBought,
                    UserId = UserManager.Instance.CurrentUser?.Id
                };

                // Runs the synchronous insert on a thread pool thread so the caller's thread is
                // not blocked.
                await Task.Run(() =>
                {
                    database.InsertItem(newMyProgramItem, true);
                });

                // The flags change only after the insert succeeds, so a failed insert leaves the
                // Screening unchanged.
                screening.IsInMyProgram = true;
                screening.IsBought = isBought;

                return true;
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Matches rows for this screening that belong to the current user or to no user; with no
        /// user signed in, only rows with a null UserId match. This lookup runs before the try, so
        /// a database failure here reaches the caller instead of HandleException.
        /// </summary>
        public async Task<bool> RemoveMyProgramScreening(Screening screening)
        {
            MyProgramDatabase database = new MyProgramDatabase();
            int? CurrentUserId = UserManager.Instance.CurrentUser?.Id;
            List<MyProgramItem> items = await Task.Run(() =>
            {
                if (CurrentUserId != null) {
                    return database.GetItems().Where(x => x.ScreeningId == screening.Id && (x.UserId == CurrentUserId || x.UserId == null)).ToList();
                }
                return database.GetItems().Where(x => x.ScreeningId == screening.Id && x.UserId == null).ToList();
                
            });

            try
            {
                // With no matching rows, the flags are still cleared and true is returned.
                if (items != null && items.Count > 0)
                {
                    foreach (MyProgramItem item in items)
                    {
                        await Task.Run(() =>
                        {
                            // Deletes one row at a time by MyProgramItemId; if a later delete
                            // fails, the rows already deleted stay gone and the flags are left as
                            // they were.
                            database.DeleteItem(item.MyProgramItemId);
                        });
                    }
                }

                screening.IsInMyProgram = false;
                screening.IsBought = false;

                return true;
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Uses the same row lookup as RemoveMyProgramScreening, but keeps the rows and only clears
        /// their IsBought. IsInMyProgram on the screening is left untouched.
        /// </summary>
        public async Task<bool> RemoveIsBoughtFromMyProgramScreening(Models.Screening screening)
        {
            MyProgramDatabase database = new MyProgramDatabase();
            int? CurrentUserId = UserManager.Instance.CurrentUser?.Id;
            List<MyProgramItem> items = await Task.Run(() =>
            {
                if (CurrentUserId != null)
                {
                    return database.GetItems().Where(x => x.ScreeningId == screening.Id && (x.UserId == CurrentUserId || x.UserId == null)).ToList();
                }
                return database.GetItems().Where(x => x.ScreeningId == screening.Id && x.UserId == null).ToList();

            });

            try
            {
                if (items != null && items.Count > 0)
                {
                    foreach (MyProgramItem item in items)
                    {
                        item.IsBought = false;
                        await Task.Run(() =>
                        {
                            database.UpdateItem(item);
                        });
                    }
                }

                screening.IsBought = false;

                return true;
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return false;
            }
        }

        public async Task<List<Screening>> GetMyProgramScreenings(bool? upcoming = null)
        {
            try
            {
                // Loads the full unfiltered list, keeps only screenings whose IsInMyProgram flag
                // is set, then applies the shared upcoming rule below.
                List<Screening> screenings = (await GetScreenings()).Where(x => x.IsInMyProgram).ToList();

                if (upcoming == null)
                {
                    return screenings;
                }

                if (upcoming.Value)
                {
                    return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).ToList();
                }

                return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) < DateTime.Now).OrderByDescending(x => x.Start).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        public async Task<List<Screening>> GetMyProgramScreenings(int venueId, bool? upcoming = null)
        {
            try
            {
                // Passes upcoming to GetScreenings, so time filtering and ordering happen there,
                // and the venue filter keeps that order. If GetScreenings returned null, the Where
                // call throws, and the exception is handled again here, returning null.
                return (await GetScreenings(upcoming)).Where(x => x.IsInMyProgram).Where(x => x.VenueId == venueId).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        public async Task<List<Screening>> GetScreeningsInVenue(int venueId, bool? upcoming = null)
        {
            try
            {
                List<Screening> screenings = (await GetScreenings()).Where(x => x.VenueId == venueId).ToList();

                if (upcoming == null)
                {
                    // Unlike the other list methods, a null upcoming still sorts by start
                    // ascending here.
                    return screenings.OrderBy(x=>x.Start).ToList();
                }

                if (upcoming.Value)
                {
                    return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).ToList();
                }

                return screenings.Where(x => x.Start.AddMinutes(x.DurationMinutes) < DateTime.Now).OrderByDescending(x => x.Start).ToList();
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        public async Task<bool> HasVenueMyScreenings(int id)
        {
            try
            {
                // True when the venue has at least one upcoming screening in the user's program.
                // The Any predicate repeats the IsInMyProgram check already applied by
                // GetMyProgramScreenings.
                return await Task.Run(async () => (await GetMyProgramScreenings(id, true)).Any(x => x.IsInMyProgram));
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return false;
            }
        }
    }
}
