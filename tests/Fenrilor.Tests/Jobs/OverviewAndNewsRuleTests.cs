/*
 * Tests the app's view models, pages and menu factory directly instead of through the text screen.
 * OnUi posts each test body to the host's UI thread once the sample festival is loaded from the
 * stub server and the app object exists, and hands completion or failure back to xUnit through a
 * task. View models are built from their type name with reflection, and their properties are read
 * and set the same way. The app object, user manager, settings and folders persist between tests,
 * so several tests first reset the state they rely on: logging out, clearing saved screenings,
 * timestamps, dialogs or downloaded folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Fenrilor.Tests.Server;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Host;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// Under the screen: the app's overview, custom-page and news-page view models (internal to the app, so
    /// made by name) and its menu factory, on the sample festival downloaded from stubs/Server, run on the host's
    /// UI thread with the app made, as on the phone.
    /// </summary>
    public class OverviewAndNewsRuleTests
    {
        /// <summary>
        /// The host's own dialog type, so tests can list open dialogs and answer them by button
        /// index.
        /// </summary>
        private static Dialogs Dialogs => (Dialogs)TestHost.Device.Dialogs;

        private static Task OnUi(Func<Task> body)
        {
            // The value is thrown away, but the getter still runs here, on the calling thread,
            // before anything is posted.
            _ = ServerFixture.Address;
            var done = new TaskCompletionSource<bool>();
            // The caller cannot await the posted lambda, so its end and any exception travel back
            // through done. Without the catch, a failing assert would leave the returned task
            // never completing.
            Program.Ui.Post(async _ =>
            {
                try
                {
                    await ServerFixture.LoadFestival();
                    // The app is built only when Application.Current is not already the app, so
                    // every test after the first reuses the same instance.
                    if (!(Application.Current is Skeleton.Mobile.Fenrilor.App))
                    {
                        new Skeleton.Mobile.Fenrilor.App();
                    }
                    await body();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }

        /// <summary>
        /// Looks the type up by full name in the app's assembly and throws if it is absent. For
        /// example, New&lt;AbsCustomPageViewModel&gt;("CustomPageViewModel", 11) calls that view
        /// model's constructor with 11 and casts the result.
        /// </summary>
        private static T New<T>(string type, params object[] args) =>
            (T)Activator.CreateInstance(typeof(Skeleton.Mobile.Fenrilor.App).Assembly.GetType("Skeleton.Mobile.Fenrilor.ViewModels." + type, true), args);

        private static async Task Until(Func<bool> condition)
        {
            // Polls at most 100 times at 50 ms, about five seconds, and stops early once the
            // condition holds.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            // The condition is checked once more, so a condition that turns true after the last
            // delay still passes; otherwise the assert fails the test.
            Assert.True(condition());
        }

        [Fact]
        public Task OverviewShowsTheFirstUpcomingItemOfMyScheduleAndMarksTheProgrammesOverlaps()
        {
            return OnUi(async () =>
            {
                // Starts signed out, then clears every screening already in my programme, so only
                // the two added below count.
                await UserManager.Instance.Logout();
                var manager = new ScreeningManager();
                List<Screening> screenings = await manager.GetScreenings();
                foreach (var screening in screenings.Where(x => x.IsInMyProgram))
                {
                    await manager.RemoveMyProgramScreening(screening);
                }
                // Glass City 20:00-21:45 and Northern Rivers 20:30-21:50, on the festival's second day (today).
                var mine = screenings.Where(x => x.Id == 1003 || x.Id == 1004).ToList();
                foreach (var screening in mine)
                {
                    Assert.True(await manager.SaveMyProgramScreening(screening));
                }
                try
                {
                    var overview = New<CancellationViewModel>("OverviewViewModel");
                    Assert.True(await overview.LoadData());

                    // The expected item is the earliest of the two that has not ended (start plus
                    // duration at or after now). For example, at 21:00 Glass City still runs until
                    // 21:45 and is expected; after 21:50 both have ended and the list must be
                    // empty.
                    var first = mine.Where(x => x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now).OrderBy(x => x.Start).Take(1).Select(x => x.Id);
                    Assert.Equal(first, ((IEnumerable<IScheduleItemViewModel>)overview.GetType().GetProperty("MyScheduleItems").GetValue(overview)).Select(x => x.Id));
                    var program = ((IEnumerable<IScheduleItemViewModel>)overview.GetType().GetProperty("FestivalProgramItems").GetValue(overview)).ToList();
                    Assert.Equal(3, program.Count);
                    // The programme tile holds three items, and exactly the two saved screenings
                    // are flagged as overlapping, since 20:30 falls inside 20:00-21:45.
                    Assert.All(program, x => Assert.Equal(x.Type == ScheduleItemType.Screening && (x.Id == 1003 || x.Id == 1004), x.IsOverlapping));
                    Assert.Equal("Fenrilor Film Festival", overview.GetType().GetProperty("PageTitle").GetValue(overview));
                    Assert.Equal(true, overview.GetType().GetProperty("IsFestivalProgramTileVisible").GetValue(overview));
                }
                finally
                {
                    // The screenings are removed again even when an assert fails, so they do not
                    // carry over into later tests sharing the app.
                    foreach (var screening in mine)
                    {
                        await manager.RemoveMyProgramScreening(screening);
                    }
                }
            });
        }

        [Fact]
        public Task CustomPageShowsTheZipsTextAndBlocksTheAddressesItLists()
        {
            return OnUi(async () =>
            {
                var pages = CustomPagesManager.Instance;
                Language lang = SettingsManager.Instance.LoadLanguage();
                // Resetting the last-load time makes the update check return every page, here ids
                // 11 and 12.
                SettingsManager.Instance.SaveLastLoadedCustomPages(DateTime.MinValue);
                var update = await pages.CheckForUpdateCustomPages(lang);
                Assert.Equal(new[] { 11, 12 }, update.Select(x => x.ID).OrderBy(x => x));
                Assert.True(await pages.UpdateCustomPages(lang, update));

                var viewModel = New<AbsCustomPageViewModel>("CustomPageViewModel", 11);
                Assert.True(await viewModel.LoadData());
                Assert.Contains("A ticket costs 150 CZK", viewModel.CustomPage.Html);
                Assert.EndsWith("/custompages/en-GB/id11/", viewModel.CustomPage.BaseUrl);
                Assert.True(File.Exists(viewModel.CustomPage.BaseUrl.Replace("file://", string.Empty) + "style.css"));

                var page = new CustomPage("Tickets and prices", viewModel);
                var web = (IWebViewController)page.Content;
                // The page's web view must cancel navigation to the advertising address and let
                // the festival's own address through. Cancel is read from the same args object
                // after SendNavigating.
                foreach (var (url, blocked) in new[] { ("https://ads.example/banner", true), ("https://www.fenrilor.example/venues/1", false) })
                {
                    var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    web.SendNavigating(args);
                    Assert.Equal(blocked, args.Cancel);
                }
            });
        }

        [Fact]
        public Task NewsPageNotYetDownloadedIsFetchedAndAMissingOneGivesTheNotFoundDialog()
        {
            return OnUi(async () =>
            {
                // Any dialog left open by an earlier test is answered first, so the checks for no
                // dialog and for one dialog below see only this test's dialogs.
                while (Dialogs.Open.Count > 0)
                {
                    Dialogs.Answer(0);
                }
                // Deleting the downloaded news folder and resetting its last-load time forces item
                // 22 to be fetched rather than read from disk.
                string folder = Path.Combine(TestHost.Device.DataFolder, NewsManager.newsCustomPagesFolder);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                SettingsManager.Instance.SaveLastLoadedNewsCustomPages(DateTime.MinValue);

                var news = New<AbsCustomPageViewModel>("NewsDetailViewModel", 22);
                Assert.True(await news.LoadData());
                Assert.Contains("The Lighthouse Keeper runs again", news.CustomPage.Html);
                Assert.Empty(Dialogs.Open);

                var missing = New<AbsCustomPageViewModel>("NewsDetailViewModel", 99);
                // A missing item still loads successfully but leaves CustomPage null. The
                // not-found dialog appears later, so the test waits for it with Until.
                Assert.True(await missing.LoadData());
                Assert.Null(missing.CustomPage);
                await Until(() => Dialogs.Open.Count == 1);
                Assert.Equal(("News", "This news item is no longer available."), (Dialogs.Open[0].Title, Dialogs.Open[0].Message));
                // The dialog is answered so it does not stay open for later tests.
                Dialogs.Answer(0);
            });
        }

        [Fact]
        public Task SearchAppliesTextTypedBeforeTheLoadAndFollowsLoginChangesOnlyWhileShown()
        {
            return OnUi(async () =>
            {
                var page = new SearchPage();
                object viewModel = page.BindingContext;
                // The search text is set before the page appears and before any data loads, and
                // the result below must still apply it.
                viewModel.GetType().GetProperty("SearchText").SetValue(viewModel, "box office");
                // Counts the LoginChanged handlers whose target is this view model by reading the
                // private event field. A null field, when nobody follows, counts as 0.
                int Followers() => ((Delegate)typeof(UserManager).GetField("LoginChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(UserManager.Instance))?.GetInvocationList().Count(x => x.Target == viewModel) ?? 0;

                page.SendAppearing();
                IEnumerable<MenuItemViewModel> Found() => (IEnumerable<MenuItemViewModel>)viewModel.GetType().GetProperty("MenuItems").GetValue(viewModel);
                // MenuItems stays null until the load finishes, hence the wait.
                await Until(() => Found() != null);
                Assert.Equal(new[] { "Tickets and prices" }, Found().Select(x => x.Title));
                // Appearing subscribes the view model to login changes once and disappearing
                // removes it. Appearing again subscribes again without leaving a duplicate.
                Assert.Equal(1, Followers());
                page.SendDisappearing();
                Assert.Equal(0, Followers());
                page.SendAppearing();
                Assert.Equal(1, Followers());
                page.SendDisappearing();
            });
        }

        [Fact]
        public Task MenuCustomPageWithoutAPageIdIsLoggedAndMakesNoPage()
        {
            return OnUi(async () =>
            {
                // Two custom-page entries are given out of order: Press has no Data, while About
                // the festival carries "12" in Data.
                var menu = MenuFactory.GetMenu(new List<MenuItemData>
                {
                    new MenuItemData { ItemType = MenuItemType.CustomPage, Title = "Press", FontFamily = "FontAwesomeSolid", Order = 2, ItemId = 17 },
                    new MenuItemData { ItemType = MenuItemType.CustomPage, Title = "About the festival", FontFamily = "FontAwesomeSolid", Order = 1, ItemId = 11, Data = "12" },
                });

                // The entry with Order 1 comes first, so menu[0] is About the festival.
                var page = Assert.IsType<CustomPage>(menu[0].Page());
                Assert.Equal(("About the festival", 11), (page.Title, page.PageId));
                // ItemId becomes the page's PageId, while the number in Data becomes the view
                // model's Id.
                Assert.Equal(12, ((AbsCustomPageViewModel)page.BindingContext).Id);

                // An entry without Data yields no page. The error reaches the log asynchronously,
                // so the log is re-read every 50 ms, up to 100 times, until the message appears.
                Assert.Null(menu[1].Page());
                string log = string.Empty;
                for (int i = 0; i < 100 && !log.Contains("CustomPage - nepodařilo se zjistit ID stránky!"); i++)
                {
                    await Task.Delay(50);
                    log = Encoding.UTF8.GetString(await ErrorLog.Instance.LogToBinary());
                }
                // The log text must hold the error entry as a level line followed by the data line
                // with the full message.
                Assert.Contains(" Error\nData: ERROR: MenuFactory - GetClick - CustomPage - nepodařilo se zjistit ID stránky!", log);
            });
        }
    }
}
