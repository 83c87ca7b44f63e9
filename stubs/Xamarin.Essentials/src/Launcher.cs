// Stands in for Xamarin.Essentials.Launcher (on Android, an intent that opens the address in another app): the
// address is printed, for the host's text screen, and kept.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        private static readonly List<Uri> opened = new List<Uri>();

        /// <summary>
        /// The addresses opened, the last one last.
        /// </summary>
        public static IReadOnlyList<Uri> Opened
        {
            get
            {
                lock (opened)
                {
                    return opened.ToArray();
                }
            }
        }

        public static Task OpenAsync(Uri uri)
        {
            lock (opened)
            {
                opened.Add(uri);
            }
            Console.WriteLine("Opened in another app: " + uri);
            return Task.CompletedTask;
        }
    }
}
