// Stands in for the Android head (002: SplashScreen and MainActivity, with the exception activity they derive
// from): it makes the device, sets up the Forms platform, starts the app and gives it the text screen.
using System;
using System.IO;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.Http.Tools;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Host.App.DependencyServices;
using Skeleton.Mobile.Fenrilor.Host.Forms;
using Skeleton.Mobile.Fenrilor.Host.Net;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Skeleton.Mobile.Fenrilor.Host.Screen;
using Xamarin.Essentials;

namespace Skeleton.Mobile.Fenrilor.Host
{
    public static partial class Program
    {
        public static HostOptions Options { get; private set; }

        public static HostDevice Device { get; private set; }

        public static UiThread Ui { get; private set; }

        public static ServerHandler ServerHandler { get; private set; }

        public static HostPlatform Platform { get; private set; }

        public static int Main(string[] args)
        {
            try
            {
                Start(HostOptions.Parse(args));
            }
            catch (Exception e) when (e is ArgumentException || e is UriFormatException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(HostOptions.Usage);
                return 2;
            }

            Console.WriteLine($"Device: data in {Device.DataFolder}, settings in {Device.SettingsFile}, databases in {Device.SQLiteManager.GetDatabaseAbsolutePath(string.Empty, out _)}");
            Console.WriteLine($"Forms platform: UI thread, {Xamarin.Forms.Device.RuntimePlatform}, {Xamarin.Forms.Device.Idiom}");
            Console.WriteLine($"Server: every web call goes to {Options.Server}");

            // As the exception activity: an unhandled exception is kept as a crash, which the next start offers
            // to report, and the app ends.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Crashed((Exception)e.ExceptionObject);

            StartApp();
            Run(Console.In, Console.IsInputRedirected);
            return 0;
        }

        /// <summary>
        /// Sets Device.Instance before any shared type loads, then the framework's shared HTTP client's
        /// handler, the web views' browser, the secure storage's and the reminders' files and the Forms platform.
        /// </summary>
        public static void Start(HostOptions options)
        {
            Options = options;
            Device = new HostDevice(options.Data, typeof(Program).Assembly);
            Skeleton.Mobile.Framework.Device.Device.Instance = Device;
            Ui = new UiThread();
            ServerHandler = new ServerHandler(options.Server);
            HttpClientStorage.MessageHandler = ServerHandler;
            WebBrowser.Instance = new WebBrowser(options.Server);
            SecureStorage.StorageFile = Device.DataFolder.TrimEnd(Path.DirectorySeparatorChar) + ".securestorage.json";
            Notifications.StorageFile = Device.DataFolder.TrimEnd(Path.DirectorySeparatorChar) + ".reminders.json";
            FormsPlatform.Init(Ui, ServerHandler, Device.DataFolder);
            Platform = new HostPlatform(Ui, (Dialogs)Device.Dialogs, new Xamarin.Forms.Size(Device.DisplayMeasures.DisplayWidthDp, Device.DisplayMeasures.DisplayHeightDp));
        }

        /// <summary>
        /// The text screen until quit, then the app goes to sleep and the UI thread ends.
        /// </summary>
        public static void Run(TextReader input, bool echo)
        {
            new TextScreen(Ui, Platform, (Dialogs)Device.Dialogs, Console.Out).Run(input, echo);
            Ui.Quit();
            Ui.Join();
        }

        private static void Crashed(Exception exception)
        {
            Console.WriteLine($"The app has stopped: {exception.GetType().Name}: {exception.Message}");
            try
            {
                Task.Run(() => FatalErrorLog.Instance.HandleException(exception, false)).Wait(TimeSpan.FromSeconds(10));
            }
            catch (AggregateException)
            {
            }
        }
    }
}
