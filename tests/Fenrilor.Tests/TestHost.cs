using System;
using System.IO;
using Skeleton.Mobile.Fenrilor.Host;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Xunit;

// The tests share one Device.Instance and one data folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fenrilor.Tests
{
    /// <summary>
    /// The program's own start (stubs/Host Program.Start: the device and the Forms platform) on a fresh
    /// temporary data folder, done once for every test that needs Device.Instance or the platform.
    /// </summary>
    public static class TestHost
    {
        private static readonly Lazy<HostDevice> device = new Lazy<HostDevice>(() =>
        {
            string data = Path.Combine(Path.GetTempPath(), "fenrilor-tests-" + Guid.NewGuid().ToString("N"));
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                if (Directory.Exists(data))
                {
                    Directory.Delete(data, true);
                }
                File.Delete(Program.Device.SettingsFile);
                File.Delete(Xamarin.Essentials.SecureStorage.StorageFile);
                File.Delete(Skeleton.Mobile.Fenrilor.Host.App.DependencyServices.Notifications.StorageFile);
            };
            Program.Start(new HostOptions { Data = data });
            return Program.Device;
        });

        public static HostDevice Device => device.Value;
    }
}
