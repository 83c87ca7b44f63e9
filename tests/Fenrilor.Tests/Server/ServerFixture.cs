using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Host.Net;
using Skeleton.Mobile.Framework.Data.Http.Tools;
using Xunit;

namespace Fenrilor.Tests.Server
{
    /// <summary>
    /// stubs/Server started once per test run on 127.0.0.1 with a free port, with its sample festival and a temporary
    /// store folder. The host (TestHost) is started first, then its shared HTTP client and its web views are pointed at
    /// the server, the way --server does it for the program.
    /// </summary>
    public static class ServerFixture
    {
        private static readonly Lazy<Uri> address = new Lazy<Uri>(() =>
        {
            _ = TestHost.Device;
            string store = Path.Combine(Path.GetTempPath(), "fenrilor-server-tests-" + Guid.NewGuid().ToString("N"));
            WebApplication app = global::Fenrilor.Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--store", store, "--Logging:LogLevel:Default=Warning" });
            app.StartAsync().GetAwaiter().GetResult();
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                app.StopAsync().GetAwaiter().GetResult();
                Directory.Delete(store, true);
            };
            Store = store;
            var uri = new Uri(app.Urls.Single().TrimEnd('/') + "/");
            HttpClientStorage.MessageHandler = new ServerHandler(uri);
            WebBrowser.Instance = new WebBrowser(uri);
            return uri;
        });

        /// <summary>The server's address; the first use starts it.</summary>
        public static Uri Address => address.Value;

        /// <summary>The folder where the server keeps device registrations, messages and error reports.</summary>
        public static string Store { get; private set; }

        /// <summary>
        /// The sample festival downloaded through the app's own update path, as the first start does, and loaded.
        /// </summary>
        public static async Task LoadFestival()
        {
            _ = Address;
            await Database.InitializeDatabase();
            SettingsManager.Instance.SaveLastLoadedPublicData(DateTime.MinValue);
            var update = await DataUpdateManager.Instance.CheckForUpdatePublicData();
            Assert.True(await DataUpdateManager.Instance.UpdatePublicData(update.Url, update.Date.Value));
            await DataManager.ForceScheduleDataRefresh();
        }
    }
}
