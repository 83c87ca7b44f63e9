/*
 * Exercises the app's update-check timing and Eventive ticket handling directly against the stub
 * server, with the database initialised afresh for each test. The news test steps the time passed
 * to CheckForUpdateNews around the configured timeout and reads the stored check time after each
 * step. The ticket test signs in, corrupts the stored token and waits for the app to sign itself
 * out.
 */
using System;
using System.Threading.Tasks;
using Fenrilor.Tests.Server;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.AccountStorage;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// Under the screen: the rules of the update checks and of the Eventive tickets, with the app's own
    /// code against stubs/Server.
    /// </summary>
    public class TicketsAndUpdatesRuleTests
    {
        public TicketsAndUpdatesRuleTests()
        {
            _ = ServerFixture.Address;
            Database.InitializeDatabase().GetAwaiter().GetResult();
        }

        private static async Task Until(Func<Task<bool>> condition)
        {
            // Same polling as the view model tests (200 tries of 50 ms), but the condition is
            // awaited each time.
            for (int i = 0; i < 200 && !await condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(await condition());
        }

        [Fact]
        public async Task NewsAreAskedForAgainOnlyOnceTheirTimeoutHasPassed()
        {
            // As the splash does first: the festival the app ships with, whose configuration holds the timeouts.
            await DataManager.CopyFilesToInternalStorage();
            SettingsManager settings = SettingsManager.Instance;
            settings.ClearNewsCheckedAndLoaded();
            // The timeout comes from the configuration shipped with the app, so the test needs no
            // fixed value.
            TimeSpan timeout = (await DataManager.GetConfiguration()).NewsUpdateTimeout;

            await InitApp.CheckForUpdateNews(DateTime.Now);
            DateTime asked = settings.LoadLastCheckedNews();
            Assert.NotEqual(DateTime.MinValue, asked);

            // One second short of the timeout, no check is made and the stored time stays the
            // same. If the timeout were 30 minutes and asked were 10:00:00, this passes 10:29:59.
            await InitApp.CheckForUpdateNews(asked + timeout - TimeSpan.FromSeconds(1));
            Assert.Equal(asked, settings.LoadLastCheckedNews());

            // At exactly asked + timeout the check is made and a later time is stored.
            await InitApp.CheckForUpdateNews(asked + timeout);
            Assert.True(settings.LoadLastCheckedNews() > asked);
        }

        [Fact]
        public async Task ATicketTokenTheServerRefusesSignsOutOfEventive()
        {
            var manager = new EventiveManager();
            Assert.True(await manager.Login("jana.novakova@example.org", "lighthouse"));
            await Until(async () => (await manager.GetTickets())?.Count == 3);

            // The server refuses this token, so refreshing the tickets with it should end the
            // Eventive sign-in.
            UserManager.Instance.CurrentEventiveUser.Token = "ev-expired";
            EventiveManager.TryRefreshMyTickets();

            // The test polls for the sign-out instead of relying on the refresh having finished.
            // It then checks that the tickets and the securely stored Eventive user are gone.
            await Until(() => Task.FromResult(!UserManager.Instance.IsEventiveLoggedIn));
            Assert.Empty(await manager.GetTickets());
            Assert.Null(await SecureStore.LoadEventiveUser());
        }
    }
}
