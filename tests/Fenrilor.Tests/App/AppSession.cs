using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Fenrilor.Tests.Server;
using Xunit;

namespace Fenrilor.Tests.App
{
    /// <summary>
    /// The program itself (stubs/Host, a process of its own with its own data folder) against stubs/Server,
    /// run with a script of text-screen commands.
    /// </summary>
    public class AppSession : IDisposable
    {
        private static readonly Regex Item = new Regex(@"^\s*(\d+)\) \* (?:.* · )?(.+)$");

        public readonly string Data = Path.Combine(Path.GetTempPath(), "fenrilor-app-" + Guid.NewGuid().ToString("N"));

        /// <summary>More options for the program, after its data folder and server (a later --server wins).</summary>
        public readonly List<string> Options = new List<string>();

        public void Dispose()
        {
            if (Directory.Exists(Data))
            {
                Directory.Delete(Data, true);
            }
            foreach (string file in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(Data) + ".*"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Runs the program on the data folder with the commands as its script, and gives what it printed.
        /// </summary>
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            foreach (string arg in new[] { typeof(Skeleton.Mobile.Fenrilor.Host.Program).Assembly.Location, "--data", Data, "--server", ServerFixture.Address.ToString() }.Concat(Options))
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
        /// The first start: the festival the app ships, which the server's (its dates moved) replaces.
        /// </summary>
        public void FirstStart()
        {
            Run();
        }

        /// <summary>
        /// The entries of the last menu printed: the header first, then the titles in order.
        /// </summary>
        public static List<string> Menu(string output)
        {
            string[] lines = output.Split('\n');
            return lines.Skip(Array.LastIndexOf(lines, "== Menu ==") + 1).Select(x => Item.Match(x)).TakeWhile(x => x.Success).Select(x => x.Groups[2].Value).ToList();
        }

        /// <summary>
        /// The title of each page that a tap opened, in order.
        /// </summary>
        public static List<string> Opened(string output)
        {
            return Regex.Matches(output, @"^> tap \d+\n(?:.*\n)*?== (.*) ==$", RegexOptions.Multiline).Select(x => x.Groups[1].Value).ToList();
        }
    }
}
