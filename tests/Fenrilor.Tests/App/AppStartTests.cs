using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Fenrilor.Tests.Server;
using Xunit;

namespace Fenrilor.Tests.App
{
    /// <summary>
    /// The program itself (stubs/Host, a process of its own with its own data folder) against stubs/Server:
    /// the start from App to the home page and the side menu built from the menu data.
    /// </summary>
    public class AppStartTests : IDisposable
    {
        private static readonly Regex Item = new Regex(@"^\s*(\d+)\) \* (?:.* · )?(.+)$");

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

        private readonly string data = Path.Combine(Path.GetTempPath(), "fenrilor-app-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(data))
            {
                Directory.Delete(data, true);
            }
            foreach (string file in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(data) + ".*"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Runs the program on the data folder with the commands as its script, and gives what it printed.
        /// </summary>
        private string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            foreach (string arg in new[] { typeof(Skeleton.Mobile.Fenrilor.Host.Program).Assembly.Location, "--data", data, "--server", ServerFixture.Address.ToString() })
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment["LC_ALL"] = "en_GB.UTF-8";
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));
                Assert.DoesNotContain("The app has stopped", output);
                return output;
            }
        }

        /// <summary>
        /// The first start: the festival's data comes from the server, and shows from the next start on.
        /// </summary>
        private void FirstStart()
        {
            Run();
        }

        /// <summary>
        /// The entries of the last menu printed: the header first, then the titles in order.
        /// </summary>
        private static List<string> Menu(string output)
        {
            string[] lines = output.Split('\n');
            return lines.Skip(Array.LastIndexOf(lines, "== Menu ==") + 1).Select(x => Item.Match(x)).TakeWhile(x => x.Success).Select(x => x.Groups[2].Value).ToList();
        }

        /// <summary>
        /// The title of each page that a tap opened, in order.
        /// </summary>
        private static List<string> Opened(string output)
        {
            return Regex.Matches(output, @"^> tap \d+\n(?:.*\n)*?== (.*) ==$", RegexOptions.Multiline).Select(x => x.Groups[1].Value).ToList();
        }

        [Fact]
        public void StartLoadsTheFestivalAndOpensTheHomePage()
        {
            string first = Run();
            Assert.Contains("Festival programme", first);
            Assert.Contains("<FestivalName>Fenrilor Film Festival</FestivalName>", File.ReadAllText(Path.Combine(data, "Fenrilor_serialized_en-GB.xml")));

            string next = Run();
            Assert.Contains("== Fenrilor Film Festival ==", next);
            Assert.Contains("Go to the festival programme", next);
        }

        [Fact]
        public void EveryMenuEntryOpensItsPage()
        {
            FirstStart();
            List<string> visitor = Menu(Run("menu"));
            List<string> entries = visitor.Skip(1).Where(x => x != "Sign in").ToList();
            string output = Run(entries.SelectMany(x => new[] { "menu", "tap " + (visitor.IndexOf(x) + 1) }).Concat(new[] { "menu", "tap " + (visitor.IndexOf("Sign in") + 1), "menu" }).ToArray());
            Assert.Equal(entries.Select(x => PageOf[x]).Append("My schedule"), Opened(output));

            List<string> signedIn = Menu(output);
            List<string> own = signedIn.Skip(1).Except(visitor).ToList();
            Assert.NotEmpty(own);
            Assert.Equal(own.Select(x => PageOf[x]), Opened(Run(own.SelectMany(x => new[] { "menu", "tap " + (signedIn.IndexOf(x) + 1) }).ToArray())));
        }

        [Fact]
        public void MenuFollowsTheVisitorsAndTheSignedInUsersMenuData()
        {
            FirstStart();
            string output = Run("menu", "tap 13", "menu");
            string[] menus = output.Split("== Menu ==");

            Assert.Equal(new[] { "(tap)", "Overview", "Programme", "Films", "Events", "My schedule", "News", "Venues", "Map", "Search", "Tickets and prices", "About the festival", "Sign in", "Eventive account", "Accounts", "Settings", "About the app" }, Menu("== Menu ==" + menus[1]));
            Assert.Equal(new[] { "Jana Nováková", "Overview", "Programme", "Films", "Events", "My schedule", "News", "Venues", "Map", "Search", "Tickets and prices", "About the festival", "Eventive account", "Accounts", "Settings", "About the app", "My events", "Accreditation", "Invitation", "Travel and transfers", "Hotel", "Who is here" }, Menu(output));
        }
    }
}
