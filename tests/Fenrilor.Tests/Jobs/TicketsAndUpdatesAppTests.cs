using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Fenrilor.Tests.App;
using Fenrilor.Tests.Server;
using Microsoft.AspNetCore.Builder;
using Skeleton.Mobile.Framework.Error.Log;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// stubs/Server on a copy of the sample festival that the test changes first (the festival's days, the app's
    /// versions, the tickets or the content), for the program to be pointed at with --server.
    /// </summary>
    public sealed class TicketsAndUpdatesServer : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenrilor-j15-" + Guid.NewGuid().ToString("N"));
        private readonly WebApplication app;

        public TicketsAndUpdatesServer(params (string File, string From, string To)[] changes)
        {
            string data = Path.Combine(folder, "data");
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            foreach (var (file, from, to) in changes)
            {
                // An empty From makes a new file.
                string path = Path.Combine(data, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                string text = from.Length == 0 ? from : File.ReadAllText(path);
                Assert.Contains(from, text);
                File.WriteAllText(path, from.Length == 0 ? to : text.Replace(from, to));
            }
            app = global::Fenrilor.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", data, "--store", Path.Combine(folder, "store"), "--Logging:LogLevel:Default=Warning" });
            app.StartAsync().GetAwaiter().GetResult();
            Address = app.Urls.Single().TrimEnd('/') + "/";
        }

        /// <summary>The festival's days moved on by two: they are all to come, whatever the hour.</summary>
        public static (string, string, string) Later => ("festival.json", "\"FirstDay\": \"2021-10-28", "\"FirstDay\": \"2021-10-26");

        public string Address { get; }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Through the program's screen: ticketing by type, the Eventive tickets at start, data updates, the
    /// error report, a tapped notification and the blocking page.
    /// </summary>
    public class TicketsAndUpdatesAppTests : IDisposable
    {
        private readonly AppSession session = new AppSession();

        public void Dispose()
        {
            session.Dispose();
        }

        /// <summary>
        /// Runs the program against the server and gives the screen each command printed: [0] the start, [n] the
        /// n-th command's.
        /// </summary>
        private string[] Screens(string server, params string[] commands)
        {
            session.Options.Clear();
            session.Options.AddRange(new[] { "--server", server ?? ServerFixture.Address.ToString() });
            return session.Run(commands).Split("\n> ");
        }

        /// <summary>
        /// The number of the line the given number of lines below the first line that ends with the text.
        /// </summary>
        private static int Below(string screen, string text, int lines)
        {
            Match match = Regex.Match(screen, @"^\s*(\d+)\) " + Regex.Escape(text) + "$", RegexOptions.Multiline);
            Assert.True(match.Success, text);
            return int.Parse(match.Groups[1].Value) + lines;
        }

        /// <summary>
        /// Whether a film's page marks its screening at the venue as bought (the ticket mark above the venue).
        /// </summary>
        private static bool Bought(string screen, string venue) => Regex.IsMatch(screen, @"\) TicketIcon\n\s*\d+\) " + venue + "\n");

        [Fact]
        public void TicketsBoughtByUrlEventiveAndLink()
        {
            using (var server = new TicketsAndUpdatesServer(TicketsAndUpdatesServer.Later))
            {
                Screens(server.Address);
                // Signed in as jana (who has badges); Glass City sells through the ticket desk (URL ticketing).
                string glassCity = Screens(server.Address, "menu", "tap 13", "tap 3", "menu", "tap 4", "tap 4")[6];
                string[] s = Screens(server.Address, "menu", "tap 4", "tap 4", "tap " + Below(glassCity, "Grand Cinema", 3), "back", "tap 9");

                Assert.False(Bought(s[3], "Grand Cinema"));
                Assert.Matches(@"^tap \d+\n== Glass City ==", s[4]);
                Assert.True(Bought(s[4], "Grand Cinema"));
                Assert.DoesNotContain("Dialog:", s[4]);

                // The Lighthouse Keeper sells through Eventive: first the Eventive sign-in, then the shop's page.
                string ticket = "tap " + Below(s[6], "Small Hall", 3);
                s = Screens(server.Address, "menu", "tap 4", "tap 9", ticket, "tap 3", "tap 3", "back", ticket, "js fenrilorApp_orderCompleted {}", "back",
                    "menu", "tap 5", "tap 6", "tap 8");

                Assert.Contains("Sign in to Eventive to buy and see your tickets.", s[4]);
                Assert.Contains("[Sign out]", s[6]);
                Assert.False(Bought(s[7], "Small Hall"));
                Assert.Contains("[web] https://festival.eventive.org/schedule/ev-1002", s[8]);
                Assert.True(Bought(s[10], "Small Hall"));
                // The talk sells through a link, opened outside the app.
                Assert.Matches(@"(?s)== Talk with Eva Lind ==.*Small Hall", s[13]);
                Assert.StartsWith("tap 8\nOpened in another app: https://www.fenrilor.example/tickets/talk", s[14]);
                // Both bought screenings are in my schedule, as bought (they are on days shown on a tap).
                using (var database = new SQLite.SQLiteConnection(Path.Combine(session.Data, "Database", "fenrilordb-1.9.db3")))
                {
                    Assert.Equal(2, database.ExecuteScalar<int>("SELECT COUNT(*) FROM MyProgramItem WHERE ScreeningId IN (1002, 1003) AND IsBought = 1"));
                }
            }
        }

        [Fact]
        public void EventiveTicketsAtStartMarkTheBoughtScreenings()
        {
            using (var before = new TicketsAndUpdatesServer(TicketsAndUpdatesServer.Later))
            using (var after = new TicketsAndUpdatesServer(TicketsAndUpdatesServer.Later, ("users.json", "\"ev-1001\", \"ev-1004\"", "\"ev-1001\", \"ev-1002\"")))
            {
                Screens(before.Address);
                string[] s = Screens(before.Address, "menu", "tap 14", "tap 3", "tap 3", "menu", "tap 4", "tap 9");
                Assert.Contains("[Sign out]", s[4]);
                Assert.True(Bought(s[7], "Grand Cinema"));
                Assert.False(Bought(s[7], "Small Hall"));

                // The next start gets the tickets the server has then.
                s = Screens(after.Address, "menu", "tap 4", "tap 9");
                Assert.True(Bought(s[3], "Grand Cinema"));
                Assert.True(Bought(s[3], "Small Hall"));
            }
        }

        [Fact]
        public void ChangedPublicDataCustomPagesNewsAndAccountAreDownloaded()
        {
            using (var before = new TicketsAndUpdatesServer())
            {
                Screens(before.Address);
                Screens(before.Address, "menu", "tap 13", "tap 3");
            }
            // Started after the first download, so its data is newer.
            using (var after = new TicketsAndUpdatesServer(
                ("schedule.xml", "<MainTitle>Glass City</MainTitle>", "<MainTitle>Glass City Restored</MainTitle>"),
                ("custompages.json", "\"DateUpdate\": \"2021-10-20T10:00:00\"", "\"DateUpdate\": \"2021-10-28T07:00:00\""),
                ("pages/11/11.html", "A ticket costs 150 CZK", "A ticket costs 180 CZK"),
                ("news.json", "  { \"ID\": 3,", "  { \"ID\": 4, \"ID_CustomPage\": 24, \"DisplayName\": \"Box office opens early\", \"Perex\": \"From 9:00.\", \"DateUpdate\": \"2021-10-28T13:00:00\", \"DatePublish\": \"2021-10-28T13:00:00\" },\n  { \"ID\": 3,"),
                ("pages/24/24.html", string.Empty, "<html><body><h1>Box office opens early</h1></body></html>"),
                ("accounts/jana.xml", "<HotelName>Hotel Riverside</HotelName>", "<HotelName>Hotel Riverside Annex</HotelName>")))
            {
                string[] s = Screens(after.Address, "menu", "tap 4", "menu", "tap 21", "menu", "tap 7", "tap 3", "menu", "tap 11");

                Assert.Contains("* Glass City Restored · Pierre Dufour", s[2]);
                Assert.Contains("* Hotel Riverside Annex · ", s[4]);
                Assert.Contains("3) * Box office opens early · ", s[6]);
                Assert.Matches(@"== Box office opens early ==\n  1\) \[web\] file://.*/newsCustomPages/en-GB/id24/\n  2\) Box office opens early", s[7]);
                Assert.Contains("3) A ticket costs 180 CZK; a festival pass costs 900 CZK.", s[9]);
            }
        }

        /// <summary>
        /// Keeps an exception as the app's own unhandled-exception handling does (FatalErrorLog): the next start
        /// offers to report it.
        /// </summary>
        private void Crash(string message)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(BaseException)).Serialize(writer, new BaseException(new InvalidOperationException(message)));
            Directory.CreateDirectory(Path.Combine(session.Data, "logs"));
            File.WriteAllText(Path.Combine(session.Data, "logs", "FatalException.xml"), writer.ToString());
        }

        [Fact]
        public void CrashOffersAReportThatTheServerStores()
        {
            string description = "The map closed the app " + Guid.NewGuid().ToString("N");
            Screens(null);
            Crash("The festival map could not be drawn.");
            string[] s = Screens(null, "answer 1", "tap 5", "tap 8", "answer 1", "type 2 " + description, "type 4 jana.novakova@example.org", "tap 8", "answer 1");

            Assert.Contains("The festival map could not be drawn.\n  1) Odeslat  2) Neodesílat", s[0]);
            Assert.Matches(@"== Error report ==(?s).*\[x\]\n.*Attach the log", s[1]);
            // Without a description or the log nothing is sent.
            Assert.Contains("Dialog: Check your input", s[3]);
            Assert.Contains("Thank you, the error report was sent.", s[7]);
            Assert.Contains("== Fenrilor Film Festival ==", s[8]);
            string report = Directory.GetFiles(Path.Combine(ServerFixture.Store, "reports"), "report.txt", SearchOption.AllDirectories)
                .Select(File.ReadAllText).Single(x => x.Contains(description));
            Assert.Contains("Email: jana.novakova@example.org", report);
            Assert.Contains("Error: The festival map could not be drawn.", report);

            // Don't send goes on into the app, and the crash is offered once.
            Crash("The festival map could not be drawn.");
            Assert.Contains("== Fenrilor Film Festival ==", Screens(null, "answer 2")[1]);
            Assert.False(File.Exists(Path.Combine(session.Data, "logs", "FatalException.xml")));
        }

        [Fact]
        public void TappedReminderAndNewsOpenTheirItem()
        {
            Screens(null);
            Screens(null, "menu", "tap 13", "tap 3");
            session.Options.AddRange(new[] { "--notification", "EventReminder", "9001", "3" });
            string[] reminder = session.Run("back").Split("\n> ");
            session.Options.AddRange(new[] { "--notification", "News", "2", "-1" });
            string news = session.Run();

            Assert.Matches(@"== Filmmakers' Breakfast ==(?s).*Hotel Riverside.*Restaurant, 1st floor", reminder[0]);
            Assert.Contains("== My schedule ==", reminder[1]);
            Assert.Matches(@"== Extra screening of The Lighthouse Keeper ==\n  1\) \[web\] file://.*/newsCustomPages/en-GB/id22/", news);
        }

        [Fact]
        public void BlockingPageOffersWhatTheStateAllows()
        {
            using (var blocking = new TicketsAndUpdatesServer(("festival.json", "\"MinVersion\": \"1.0\"", "\"MinVersion\": \"99.0\"")))
            using (var behind = new TicketsAndUpdatesServer(("festival.json", "\"MinVersion\": \"1.0\"", "\"MinVersion\": \"1.0\", \"LatestVersion\": \"99.0\", \"LatestMessage\": \"Version 99 is out.\"")))
            {
                string[] s = Screens(blocking.Address, "tap 2");
                Assert.Matches(@"==  ==\n  1\) \* A new version of the app is available. Please update it to go on.\n  2\) \[Update\]\n  3\) \* \d+\.\d+\.\d+$", s[0].TrimEnd());
                // The update checks after the splash are refused while blocked, with no error shown.
                Assert.DoesNotContain("Dialog:", s[0]);
                Assert.StartsWith("tap 2\nOpened in another app: https://play.google.com/store/apps/details?id=", s[1]);

                session.Dispose();
                s = Screens(behind.Address, "tap 2");
                Assert.Matches(@"==  ==\n  1\) \* Version 99 is out.\n  2\) \[Continue\]\n  3\) \[Update\]", s[0]);
                Assert.Contains("== Fenrilor Film Festival ==", s[1]);
            }
        }
    }
}
