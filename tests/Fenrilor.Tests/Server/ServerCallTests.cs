/*
 * Calls each group of the app's web calls through its own managers against the stub server and its
 * sample festival. These groups are state check, schedule, sign-in, custom pages and news,
 * pictures, messages, push registration, error reports and Eventive tickets. Results are checked
 * in what the managers return, in UserManager state, or in the text files the server writes under
 * its store. SignInLink reads the stub's sign-in page the way a browser would, and SignIn and
 * SignInWithSignInPage feed the result to UserManager. Tickets polls for the Eventive tickets
 * fetched in the background after a sign-in.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models;
using Skeleton.Mobile.Framework.Error.Log;
using Xunit;

namespace Fenrilor.Tests.Server
{
    /// <summary>
    /// Each family of the app's web calls, made by the app's own managers against stubs/Server and its sample festival.
    /// </summary>
    public class ServerCallTests
    {
        private const string Jana = "jana.novakova@example.org";

        public ServerCallTests()
        {
            _ = ServerFixture.Address;
            Database.InitializeDatabase().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Read anew on each use, so calls use whatever language is saved at that moment.
        /// </summary>
        private static Language Language => SettingsManager.Instance.LoadLanguage();

        /// <summary>
        /// What the app gets from the sign-in page when its first link, the account's, is followed back to the app:
        /// the value of one query parameter.
        /// </summary>
        private static async Task<string> SignInLink(string pathAndQuery, string name)
        {
            using (var client = new HttpClient())
            {
                // Fetches the sign-in page, takes its first href and HTML-decodes it so that an
                // &amp; becomes a real separator. It then returns the named query parameter, or
                // null if that parameter is absent. A page with no link gives an empty string, and
                // new Uri then throws.
                string page = await client.GetStringAsync(new Uri(ServerFixture.Address, pathAndQuery));
                string link = WebUtility.HtmlDecode(Regex.Match(page, "href=\"([^\"]*)\"").Groups[1].Value);
                return HttpUtility.ParseQueryString(new Uri(link).Query)[name];
            }
        }

        /// <summary>
        /// The files that the server keeps in a folder of its store and that hold the text.
        /// </summary>
        private static string[] Stored(string folder, string text) =>
            Directory.GetFiles(Path.Combine(ServerFixture.Store, folder), "*.txt", SearchOption.AllDirectories).Select(File.ReadAllText).Where(x => x.Contains(text)).ToArray();

        private static async Task<LoginResult> SignIn(OAuthLoginResult.ServiceType type, string token)
        {
            // Clears the current user first, so after a failed login CurrentUser is null rather
            // than left over from an earlier test.
            UserManager.Instance.CurrentUser = null;
            return await UserManager.Instance.Login(new OAuthLoginResult { CurrentServiceType = type, Token = token }, false);
        }

        /// <summary>
        /// Signs in as the account that the sign-in page stands for.
        /// </summary>
        internal static async Task<LoginResult> SignInWithSignInPage()
        {
            // The redirect_uri uses the app's scheme. The code in the returned link is what the
            // app would receive after the user signs in.
            string code = await SignInLink("auth/realms/Festival/protocol/openid-connect/auth?response_type=code&redirect_uri=com.example.festivalapp:/auth", "code");
            return await SignIn(OAuthLoginResult.ServiceType.Fenrilor, code);
        }

        [Fact]
        public async Task CheckStateLetsTheAppGoOn()
        {
            AppState state = await new CheckStateManager().CheckState();

            Assert.True(state.IsContinue);
            Assert.False(state.ShowPage);
        }

        [Fact]
        public async Task CheckStateWithAWrongFestivalKeyGivesNoState()
        {
            string key = BackendConfigurationFactory.FestivalKey;
            // FestivalKey is static and shared by every test, so it is restored in finally even
            // when the assertion fails.
            BackendConfigurationFactory.FestivalKey = "wrong";
            try
            {
                // A wrong key gives a null state rather than an exception.
                Assert.Null(await new CheckStateManager().CheckState());
            }
            finally
            {
                BackendConfigurationFactory.FestivalKey = key;
            }
        }

        [Fact]
        public async Task ScheduleIsDownloadedOnceForEachVersion()
        {
            // A MinValue last-loaded date makes the server see the app as having no schedule, so
            // an update is offered.
            SettingsManager.Instance.SaveLastLoadedPublicData(DateTime.MinValue);
            DataUpdateManager manager = DataUpdateManager.Instance;

            var result = await manager.CheckForUpdatePublicData();
            Assert.True(result.IsChange);
            Assert.True(await manager.UpdatePublicData(result.Url, result.Date.Value));
            // The downloaded schedule is only read after this forced refresh, before films are
            // queried.
            await DataManager.ForceScheduleDataRefresh();

            Assert.Contains((await new FilmManager().GetFilms()), x => x.MainTitle == "The Lighthouse Keeper");
            // The version just loaded is sent back as Date, and the server has nothing newer.
            Assert.False((await manager.CheckForUpdatePublicData()).IsChange);
        }

        [Fact]
        public async Task SignInPageCodeSignsInAndLoadsTheAccount()
        {
            LoginResult result = await SignInWithSignInPage();

            Assert.True(result.LoginSuccess);
            Assert.Equal(Jana, UserManager.Instance.CurrentUser.Login);
            Assert.NotNull(UserManager.Instance.CurrentUser.Photo);
            Assert.Equal(3, (await new WhoIsHereManager().GetPeopleHere()).Count);
        }

        [Fact]
        public async Task UnknownSignInCodeSignsNobodyIn()
        {
            Assert.Null(await SignIn(OAuthLoginResult.ServiceType.Fenrilor, "unknown-code"));
            Assert.Null(UserManager.Instance.CurrentUser);
        }

        [Fact]
        public async Task AppleTokenIsExchangedAtTheSignInServiceAndSignsIn()
        {
            LoginResult result = await SignIn(OAuthLoginResult.ServiceType.Apple, "apple-" + Guid.NewGuid().ToString("N"));

            Assert.True(result.LoginSuccess);
            Assert.Equal(Jana, UserManager.Instance.CurrentUser.Login);
        }

        [Fact]
        public async Task CustomPagesAndNewsAreDownloadedWithTheirPages()
        {
            // Resetting the stored date makes every custom page count as changed; the IDs come
            // back as 11 then 12.
            SettingsManager.Instance.SaveLastLoadedCustomPages(DateTime.MinValue);
            CustomPagesManager pages = CustomPagesManager.Instance;
            var pageList = await pages.CheckForUpdateCustomPages(Language);
            Assert.Equal(new[] { 11, 12 }, pageList.Select(x => x.ID));
            Assert.True(await pages.UpdateCustomPages(Language, pageList));
            Assert.Contains("<h1>Tickets and prices</h1>", await pages.GetCustomPageText(11));
            // The newest DateUpdate is sent back, and nothing has changed since.
            Assert.Empty(await pages.CheckForUpdateCustomPages(Language));

            NewsManager news = NewsManager.Instance;
            var newsList = await news.CheckForUpdateNews(Language);
            Assert.True(await news.UpdateNews(Language, DateTime.Now));
            Assert.True(await news.UpdateNewsCustomPages(Language, newsList));
            // The last news item is published tomorrow.
            Assert.Equal(new[] { 2, 1 }, (await DataManager.GetNews()).Select(x => x.Id));
            Assert.Contains("Lighthouse Keeper", await news.GetNewsCustomPageText(22));
        }

        [Fact]
        public async Task NewsPhotoAndSizedPictureAreDownloaded()
        {
            // 70 is passed as the size argument for document 31's photo.
            byte[] photo = await NewsManager.Instance.GetNewsPhoto(31, "doc31-1", 70, CancellationToken.None);
            // A picture named in its tiny size is fetched in the size asked for.
            byte[] picture = await new DocumentManager().GetDocument(
                new Document { Url = "https://mobileapp.festival-app.example/ws/images/pierre_tiny.png", Hash = "p1" }, DocumentSize.Small, CancellationToken.None);

            // 0x89 is the first byte of the PNG signature, so both downloads are checked to be PNG
            // data without comparing their contents.
            Assert.Equal(0x89, photo[0]);
            Assert.Equal(0x89, picture[0]);
        }

        [Fact]
        public async Task MessageGoesToAPersonHere()
        {
            Assert.True((await SignInWithSignInPage()).LoginSuccess);

            Assert.True(await new WhoIsHereManager().SendNewMessage(6001, "Coffee?", "At the Grand Cinema, 10:00."));

            // Single() also fails if two stored messages carry this subject.
            string message = Stored("messages", "Subject: Coffee?").Single();
            Assert.Contains("To: Pierre Dufour (Id 6001)", message);
            Assert.Contains("At the Grand Cinema, 10:00.", message);
        }

        [Fact]
        public async Task MessageToAPersonWithoutEmailIsNotSent()
        {
            Assert.True((await SignInWithSignInPage()).LoginSuccess);

            // Person 6003 has no e-mail, so the send returns false.
            Assert.False(await new WhoIsHereManager().SendNewMessage(6003, "Hello", "Hi"));
        }

        [Fact]
        public async Task DeviceIsRegisteredAndUnregisteredForPush()
        {
            // The registration text is read before unregistering, since unregistering removes the
            // stored file.
            await UserManager.Instance.RegisterDevice("push-token-1", CancellationToken.None);
            string registration = Stored("devices", "DeviceID: push-token-1").Single();
            await UserManager.Instance.UnregisterDevice(CancellationToken.None);

            // The saved language's code is sent as the ClientID.
            Assert.Contains("ClientID: " + Language.Code, registration);
            Assert.Empty(Stored("devices", "DeviceID: push-token-1"));
        }

        [Fact]
        public async Task ErrorReportIsStored()
        {
            var report = new ErrorReportModel(new InvalidOperationException("boom"), "Fenrilor", "1.0") { Comment = "It stopped." };

            // No attachment is passed, and the final false is handed to the manager as given.
            ReportResult result = await new ErrorManager().SendReport(report, null, new FenrilorConfigurationFactory(), CancellationToken.None, false, ErrorLog.Instance);

            Assert.Equal(ReportResult.Success, result);
            Assert.Contains("Error: boom", Stored("reports", "Comment: It stopped.").Single());
        }

        /// <summary>
        /// The tickets, which are fetched in the background after an Eventive sign-in, once they are those expected.
        /// </summary>
        private static async Task<string[]> Tickets(params string[] expected)
        {
            string[] tickets = null;
            // Fetches up to 100 times with 100 ms between tries, about ten seconds, until the
            // sorted event IDs equal the expected ones. The last list is returned even on a
            // mismatch, so the caller's Assert.Equal shows what arrived.
            for (int i = 0; i < 100 && (tickets == null || !tickets.SequenceEqual(expected)); i++)
            {
                await Task.Delay(100);
                // Sorting makes the check independent of the order the manager returns tickets in.
                tickets = (await new EventiveManager().GetTickets()).Select(x => x.EventId).OrderBy(x => x).ToArray();
            }
            return tickets;
        }

        [Fact]
        public async Task EventiveSignInWithPasswordBringsThatPersonsTickets()
        {
            Assert.True(await new EventiveManager().Login("tomas.dvorak@example.org", "nighttram"));

            Assert.Equal(new[] { "ev-1002" }, await Tickets("ev-1002"));
        }

        [Fact]
        public async Task EventiveSignInWithAWrongPasswordFails()
        {
            Assert.False(await new EventiveManager().Login(Jana, "wrong"));
        }

        [Fact]
        public async Task EventiveSignInWithTheSignInServicesTokenBringsTickets()
        {
            // The Eventive API key goes in the query, and the token parameter of the page's first
            // link is what the app would get back.
            string token = await SignInLink("auth/fenrilor?redirect=com.example.festivalapp:/eventive&api_key=" + BackendConfigurationFactory.EventiveApiKey, "token");

            Assert.True(await new EventiveManager().Login(token));

            Assert.Equal(new[] { "ev-1001", "ev-1004", "ev-2002" }, await Tickets("ev-1001", "ev-1004", "ev-2002"));
        }
    }
}
