/*
 * Checks that SettingsManager keeps language, notification and timestamp settings in the device's
 * data folder, so a new HostDevice over the same folder reads them back. It also checks that, with
 * no saved language, the device culture or the base language is used. The restart test swaps
 * Device.Instance and, in finally, restores it and the base language, so later tests see the
 * shared TestHost device as before.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Skeleton.Mobile.Framework.Device;
using Xunit;

namespace Fenrilor.Tests.Backend
{
    public class SettingsManagerTests
    {
        [Fact]
        public void SettingsAreKeptAcrossARestart()
        {
            HostDevice device = TestHost.Device;
            var settings = SettingsManager.Instance;
            var loaded = new DateTime(2030, 10, 28, 12, 30, 0);
            settings.SaveLanguage(BackendConfigurationFactory.GetLanguageList().Find(x => x.Code == "cs-CZ"));
            // After this call, LoadLastLanguageCode is expected to return the language just saved.
            settings.UpdateLastLanguageCode();
            settings.SaveNotificationTimeId(15);
            settings.SavePushNotificationsNews(false);
            settings.SaveLastLoadedPublicData(loaded);
            settings.SaveLastCheckedNews(loaded);
            // This runs after SaveLastCheckedNews, so the read below expects DateTime.MinValue and
            // not the saved time.
            settings.ClearNewsChecked();

            // A new device on the same data, as at the next start of the app.
            Device.Instance = new HostDevice(device.DataFolder, typeof(HostDevice).Assembly);
            try
            {
                Assert.Equal("cs-CZ", settings.LoadLanguage().Code);
                Assert.Equal("cs-CZ", settings.LoadLastLanguageCode().Code);
                Assert.Equal(15, settings.LoadNotificationTimeId());
                Assert.False(settings.LoadPushNotificationNews());
                Assert.Equal(loaded, settings.LoadLastLoadedPublicData());
                Assert.Equal(DateTime.MinValue, settings.LoadLastCheckedNews());
            }
            finally
            {
                Device.Instance = device;
                // Puts the base language back so other tests don't start from Czech.
                settings.SaveLanguage(BackendConfigurationFactory.GetLanguageList().Find(x => x.IsBase));
            }
        }

        [Fact]
        public void WithoutASavedLanguageTheDeviceLanguageOrTheBaseOneIsUsed()
        {
            HostDevice device = TestHost.Device;
            // Removes the stored language under its key, so LoadLanguage has to fall back.
            device.Settings.ClearVariable("Fenrilor.Backend.Managers.SettingsManager.LanguageKey");

            var language = SettingsManager.Instance.LoadLanguage();

            string deviceCode = device.LanguageManager.GetCurrentCultureInfo().Name;
            // Mirrors the fallback: any device culture starting with cs maps to cs-CZ, and any
            // other culture to en-GB.
            string expected = deviceCode.StartsWith("cs") ? "cs-CZ" : "en-GB";
            Assert.Equal(expected, language.Code);
        }
    }
}
