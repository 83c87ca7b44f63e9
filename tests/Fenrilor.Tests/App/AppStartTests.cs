/*
 * Each test drives the app through an AppSession whose Run starts the host process on one data
 * folder. So every later Run in the same test starts from what earlier runs downloaded or saved,
 * including a sign-in. Menus are read back with AppSession.Menu, and the pages that taps reached
 * with AppSession.Opened; these are compared with the titles in PageOf.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Fenrilor.Tests.App
{
    /// <summary>
    /// The program itself (stubs/Host, a process of its own with its own data folder) against stubs/Server:
    /// the start from App to the home page and the side menu built from the menu data.
    /// </summary>
    public class AppStartTests : IDisposable
    {
        /// <summary>
        /// The page each menu entry of the sample festival opens, by the entry's title.
        /// </summary>
        private static readonly Dictionary<string, string> PageOf = new Dictionary<string, string>
        {
            ["Overview"] = "Fenrilor Film Festival", ["Programme"] = "Festival programme", ["Films"] = "Films", ["Events"] = "Events",
            ["My schedule"] = "My schedule", ["News"] = "News", ["Venues"] = "Venues", ["Map"] = "Map", ["Search"] = "Search",
            ["Tickets and prices"] = "Tickets and prices", ["About the festival"] = "About the festival", ["Eventive account"] = "Sign in",
            ["Accounts"] = "Sign in", ["Settings"] = "Settings", ["About the app"] = "About the app", ["My events"] = "My events",
            ["Accreditation"] = "Accreditations", ["Invitation"] = "Invitation", ["Travel and transfers"] = "Travel and transfers",
            ["Hotel"] = "Hotel stays", ["Who is here"] = "Who is here",
        };

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test has its own session
        /// and data folder, which Dispose deletes.
        /// </summary>
        private readonly AppSession session = new AppSession();

        public void Dispose()
        {
            session.Dispose();
        }

        private string Run(params string[] commands)
        {
            return session.Run(commands);
        }

        private void FirstStart()
        {
            session.FirstStart();
        }

        [Fact]
        public void StartLoadsTheFestivalAndOpensTheHomePage()
        {
            // The first start has the menu of the festival the app ships; a page opened after the download shows the server's dates.
            string first = Run("menu", "tap 3", "menu");
            Assert.Contains("Programme", AppSession.Menu(first));
            // Tomorrow's date in en-GB form (weekday, day number, month name, no year) is expected
            // from the server's moved dates, shown on the page that tap 3 opened in this first
            // run.
            Assert.Contains(DateTime.Today.AddDays(1).ToString("dddd, d MMMM", CultureInfo.GetCultureInfo("en-GB")), first);

            // A second start with no commands prints the home page, which is the Overview entry's
            // page, and quits.
            string next = Run();
            Assert.Contains("== Fenrilor Film Festival ==", next);
            Assert.Contains("Go to the festival programme", next);
        }

        [Fact]
        public void EveryMenuEntryOpensItsPage()
        {
            FirstStart();
            List<string> visitor = AppSession.Menu(Run("menu"));
            // Skip(1) drops the header entry. Sign in is tapped last because signing in replaces
            // the visitor menu, whose positions the earlier taps rely on.
            List<string> entries = visitor.Skip(1).Where(x => x != "Sign in").ToList();
            // A tap number is the entry's index plus one. With the visitor menu of the last test,
            // tap 3 opens Programme (index 2, after the header at 0) and tap 13 opens Sign in. On
            // the sign-in page, tap 3 leads to My schedule, as the expected titles show.
            string output = Run(entries.SelectMany(x => new[] { "menu", "tap " + (visitor.IndexOf(x) + 1) }).Concat(new[] { "menu", "tap " + (visitor.IndexOf("Sign in") + 1), "tap 3", "menu" }).ToArray());
            Assert.Equal(entries.Select(x => PageOf[x]).Append("Sign in").Append("My schedule"), AppSession.Opened(output));

            List<string> signedIn = AppSession.Menu(output);
            // Skip(1) drops the user's name, and Except keeps only the entries the visitor menu
            // lacks. With the menu asserted in the last test, these are My events through Who is
            // here.
            List<string> own = signedIn.Skip(1).Except(visitor).ToList();
            Assert.NotEmpty(own);
            // A fresh Run on the same data folder must still show the signed-in menu for these tap
            // numbers to reach the right entries, so the sign-in has to persist between starts.
            Assert.Equal(own.Select(x => PageOf[x]), AppSession.Opened(Run(own.SelectMany(x => new[] { "menu", "tap " + (signedIn.IndexOf(x) + 1) }).ToArray())));
        }

        [Fact]
        public void MenuFollowsTheVisitorsAndTheSignedInUsersMenuData()
        {
            FirstStart();
            string output = Run("menu", "tap 13", "tap 3", "menu");
            // Split cuts the output at each menu header, so menus[1] is the text of the first
            // menu. The marker is put back because Menu reads only after the last marker. The
            // final, signed-in menu is read from the whole output.
            string[] menus = output.Split("== Menu ==");

            Assert.Equal(new[] { "(tap)", "Overview", "Programme", "Films", "Events", "My schedule", "News", "Venues", "Map", "Search", "Tickets and prices", "About the festival", "Sign in", "Eventive account", "Accounts", "Settings", "About the app" }, AppSession.Menu("== Menu ==" + menus[1]));
            // Compared with the visitor menu, the signed-in one has the user's name in place of
            // (tap), drops Sign in and gains six entries at the end.
            Assert.Equal(new[] { "Jana Nováková", "Overview", "Programme", "Films", "Events", "My schedule", "News", "Venues", "Map", "Search", "Tickets and prices", "About the festival", "Eventive account", "Accounts", "Settings", "About the app", "My events", "Accreditation", "Invitation", "Travel and transfers", "Hotel", "Who is here" }, AppSession.Menu(output));
        }
    }
}
