/*
 * Declares platform device facts: OS and its version, SDK level, device type, memory figures and
 * identifiers. The one concrete member, PushNotificationFirebaseId, always returns the fixed
 * string firebase.
 */
namespace Skeleton.Mobile.Framework.Device.Tools
{
    public abstract class AbsCurrentDeviceManager
    {
        public abstract string OS { get; }

        public abstract string OSVersion { get; }

        public abstract int SdkInt { get; }

        public abstract string DeviceType { get; }

        public abstract ulong AvailableMemory { get; }

        public abstract ulong TotalMemory { get; }

        public abstract ulong UsingMemory { get; }

        public abstract string UniqueDeviceId { get; }

        public abstract string PushNotificationPlatformId { get; }

        public string PushNotificationFirebaseId => "firebase";
    }
}
