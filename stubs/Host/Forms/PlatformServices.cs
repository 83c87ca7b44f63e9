// Stands in for Xamarin.Forms' Android platform services (what Forms.Init sets up on a phone): the main
// thread is the host's UiThread, timers and the animation ticker post to it, web streams go through the
// host's server handler, and sizes are Android's named sizes.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Skeleton.Mobile.Fenrilor.Host.Forms
{
    public class PlatformServices : IPlatformServices
    {
        private readonly UiThread ui;
        private readonly HttpClient http;
        private readonly IIsolatedStorageFile store;

        public PlatformServices(UiThread ui, HttpMessageHandler handler, string storeFolder)
        {
            this.ui = ui;
            http = new HttpClient(handler, false);
            store = new IsolatedStorageFile(storeFolder);
        }

        public bool IsInvokeRequired => !ui.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public Ticker CreateTicker() => new UiTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Android's sizes, in dp.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        /// <summary>
        /// The host has no platform colours of its own.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Nothing is drawn, so a native view measures nothing.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => store;

        public void OpenUriAction(Uri uri) => Console.WriteLine("Browser: " + uri);

        public void QuitApplication() => ui.Quit();

        /// <summary>
        /// Calls back on the UI thread after each interval while the callback returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            ui.Post(async _ =>
            {
                do
                {
                    await Task.Delay(interval);
                }
                while (callback());
            }, null);
        }

        /// <summary>
        /// Sends the animation frames, one each 16 ms, on the UI thread.
        /// </summary>
        private class UiTicker : Ticker
        {
            private readonly UiThread ui;
            private Timer timer;

            public UiTicker(UiThread ui)
            {
                this.ui = ui;
            }

            protected override void EnableTimer() => timer = new Timer(_ => ui.Post(__ => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        /// <summary>
        /// The image cache, in a folder as Mono keeps isolated storage on a phone.
        /// </summary>
        private class IsolatedStorageFile : IIsolatedStorageFile
        {
            private readonly string root;

            public IsolatedStorageFile(string root)
            {
                this.root = root;
            }

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path.Combine(root, path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(root, path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(root, path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Path.Combine(root, path), mode, access, share));
        }
    }
}
