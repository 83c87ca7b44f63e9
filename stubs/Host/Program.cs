// Stands in for the Android head (002: SplashScreen and MainActivity): it makes the device, sets up the
// Forms platform and, once the app compiles, loads the app.
using System;
using Skeleton.Mobile.Framework.Data.Http.Tools;
using Skeleton.Mobile.Fenrilor.Host.Forms;
using Skeleton.Mobile.Fenrilor.Host.Net;
using Skeleton.Mobile.Fenrilor.Host.Phone;

namespace Skeleton.Mobile.Fenrilor.Host
{
    public static class Program
    {
        public static HostOptions Options { get; private set; }

        public static HostDevice Device { get; private set; }

        public static UiThread Ui { get; private set; }

        public static ServerHandler ServerHandler { get; private set; }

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
            if (Options.Notification != null)
            {
                Console.WriteLine($"Notification: MessageType {Options.Notification[0]}, ObjectId {Options.Notification[1]}, EventType {Options.Notification[2]} (kept for the app's start)");
            }
            Console.WriteLine("The app is not in the build yet: nothing more to start.");

            Ui.Quit();
            Ui.Join();
            return 0;
        }

        /// <summary>
        /// Sets Device.Instance before any shared type loads, then the framework's shared HTTP client's
        /// handler and the Forms platform.
        /// </summary>
        public static void Start(HostOptions options)
        {
            Options = options;
            Device = new HostDevice(options.Data, typeof(Program).Assembly);
            Skeleton.Mobile.Framework.Device.Device.Instance = Device;
            Ui = new UiThread();
            ServerHandler = new ServerHandler(options.Server);
            HttpClientStorage.MessageHandler = ServerHandler;
            FormsPlatform.Init(Ui, ServerHandler, Device.DataFolder);
        }
    }
}
