// Stands in for the Android current device manager: the host reports itself as an Android 13 phone.
using System;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Reports fixed Android 13 (SDK 33) values; memory comes from this process's garbage
    /// collector.
    /// </summary>
    public class CurrentDeviceManager : AbsCurrentDeviceManager
    {
        public override string OS => "Android";

        public override string OSVersion => "13";

        public override int SdkInt => 33;

        public override string DeviceType => "Fenrilor.Host (" + Environment.OSVersion.VersionString + ")";

        public override ulong AvailableMemory => TotalMemory - UsingMemory;

        public override ulong TotalMemory => (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public override ulong UsingMemory => (ulong)GC.GetTotalMemory(false);

        public override string UniqueDeviceId => Environment.MachineName;

        public override string PushNotificationPlatformId => "google";
    }
}
