// Stands in for the phone: the Android device (Skeleton.Mobile.Framework.Device.Droid.Device) that the
// Android head creates with its Context; here a data folder on this machine takes the Context's place.
using System;
using System.IO;
using System.Reflection;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Data;
using Skeleton.Mobile.Framework.Device.Files;
using Skeleton.Mobile.Framework.Device.Localization;
using Skeleton.Mobile.Framework.Device.Location;
using Skeleton.Mobile.Framework.Device.Network;
using Skeleton.Mobile.Framework.Device.Notifications;
using Skeleton.Mobile.Framework.Device.Permissions;
using Skeleton.Mobile.Framework.Device.Picture;
using Skeleton.Mobile.Framework.Device.Security;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Supplies the framework's Device with host versions of its services and reports Android as
    /// the platform. The constructor resolves the data folder to a full path and creates it; a
    /// trailing separator is trimmed before the settings name is added, so /tmp/data/ gives
    /// /tmp/data.settings.json. Assets are read from an Assets folder beside the program.
    /// </summary>
    public class HostDevice : Device
    {
        private readonly Assembly appAssembly;

        /// <summary>
        /// Files live under dataFolder; settings live in a file beside it, because DataManager.ClearData
        /// empties the data folder and settings survive that on a phone.
        /// </summary>
        public HostDevice(string dataFolder, Assembly appAssembly)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            SettingsFile = DataFolder.TrimEnd(Path.DirectorySeparatorChar) + ".settings.json";
            this.appAssembly = appAssembly;
            Directory.CreateDirectory(DataFolder);
        }

        public string DataFolder { get; }

        public string SettingsFile { get; }

        public override AbsInternalFileManager GetInternalFileManager(string filePath)
        {
            return new InternalFileManager(DataFolder, filePath);
        }

        protected override string GetStackTrace()
        {
            return Environment.StackTrace;
        }

        public override int DisplayWidth => DisplayMeasures.DisplayWidthPx;

        public override int DisplayHeight => DisplayMeasures.DisplayHeightPx;

        public override int DpToPx(int dp) => DisplayMeasures.DpToPx(dp);

        public override int PxToDp(int px) => DisplayMeasures.PxToDp(px);

        public override RuntimePlatform RuntimePlatform => RuntimePlatform.Android;

        protected override AbsGeocoderManager CreateGeocoderManager() => new GeocoderManager();

        protected override IOnlineNavigationManager CreateOnlineNavigationManager() => new OnlineNavigationManager();

        protected override AbsNetworkManager CreateNetworkManager() => new NetworkManager();

        protected override AbsSQLiteManager CreateSQLiteManager() => new SQLiteManager();

        protected override AbsAuthentication CreateAuthentication() => new Authentication();

        protected override ISettings CreateSettings() => new Settings(SettingsFile);

        protected override AbsDebugLog CreateDebugLog() => new DebugLog();

        protected override AbsPictureManager CreatePictureManager() => new PictureManager();

        protected override AbsNotificationsManager CreateNotificationsManager() => new NotificationsManager();

        protected override AbsLanguageManager CreateLanguageManager() => new LanguageManager();

        protected override AbsLocationManager CreateLocationManager() => new LocationManager();

        protected override AbsInAppFileManager CreateInAppFileManager() => new InAppFileManager(Path.Combine(AppContext.BaseDirectory, "Assets"));

        protected override AbsCurrentDeviceManager CreateCurrentDeviceManager() => new CurrentDeviceManager();

        protected override AbsCurrentAppManager CreateCurrentAppManager() => new CurrentAppManager(appAssembly);

        protected override IDialogs CreateDialogs() => new Dialogs();

        protected override AbsDisplayMeasures CreateDisplayMeasures() => new DisplayMeasures();

        protected override AbsPermissionsManager CreatePermissionsManager() => new PermissionsManager();
    }
}
